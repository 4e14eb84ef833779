/*
 * Shows one institution effect with its name and one worker icon per required worker, lighting the
 * icons as the institution's workers fill up. SetUp fills the static parts once, and Update then
 * recolours the icons each frame while an institution is set.
 */
using System.Collections.Generic;
using Rendania.View;
using TMPro;
using UnityEngine;
using EffectSlot = Rendania.View.HUD.EffectSlot;

namespace Rendania.Buildings.UI
{
    public class InstitutionEffectSlot : GameMB
    {
        [SerializeField] EffectSlot effect;
        [SerializeField] TMP_Text nameText;
        [SerializeField] List<InstitutionEffectWorkerSlot> workersSlots;

        Institution institution;
        InstitutionEffectModel model;


        public void SetUp(Institution institution, InstitutionEffectModel model)
        {
            this.institution = institution;
            SetUp(model);
        }

        /// <summary>
        /// This overload leaves institution untouched, and while it is null Update does nothing, so
        /// the icons keep their last state.
        /// </summary>
        public void SetUp(InstitutionEffectModel model)
        {
            this.model = model;
            SetUpName();
            SetUpEffect();
            SetUpWorkers();
            
            SetActive(true);
        }

        private void SetUpName()
        {
            nameText.SetText(model.effect.DisplayName);
        }

        private void SetUpEffect()
        {
            effect.SetUp(model.effect);
        }

        private void SetUpWorkers()
        {
            for (var i = 0; i < model.minWorkers; i++)
                GetOrCreate(workersSlots, i).SetActive(true);

            HideRest(workersSlots, model.minWorkers);
        }

        void Update()
        {
            if (institution == null)
                return;

            var count = institution.CountWorkers();
            // Icon i is lit when more than i workers are present, so with minWorkers 3 and 2
            // workers icons 0 and 1 are lit and icon 2 is grey.
            for (var i = 0; i < model.minWorkers; i++)
                workersSlots[i].UpdateIcon(count > i);
        }

        private void EditorSetUp()
        {
            EnsureComponent(effect, out effect, "Slots/PerkSlot");
            EnsureComponent(nameText, out nameText, "NameText");
            EnsureArray(workersSlots, out workersSlots);
        }
    }
}
