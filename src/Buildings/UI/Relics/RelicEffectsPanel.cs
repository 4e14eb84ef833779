/*
 * Chooses which effects view a relic shows. Relics without dynamic effects list their active
 * effects, and relics at the last dynamic tier list that tier's effects. All others show the
 * dynamic panel, which calls Refresh when its tier changes or the investigation finishes. Refresh
 * and Update hide the whole panel once the investigation has finished, and the permanent marker
 * follows the model's areEffectsPermanent flag.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using Rendania.Model.Effects;
using Rendania.View.HUD;
using UnityEngine;

namespace Rendania.Buildings.UI.Relics
{
    public class RelicEffectsPanel : GameMB
    {
        [SerializeField] GameObject regularParent;
        [SerializeField] GameObject permanentMarker;
        [SerializeField] RelicDynamicEffectsPanel dynamicPanel;
        [SerializeField] List<EffectSlot> regularSlots;

        Relic relic;

        public void SetUp(Relic relic)
        {
            this.relic = relic;

            SetUpContent();
            SetUpPermanentMarker();
            SetActive(true);
        }

        void SetUpContent()
        {
            if (!relic.model.hasDynamicEffects)
            {
                SetUpEffects(regularSlots, relic.model.activeEffects, EffectContextType.Building, relic.Id, false);
                SwitchContent(false, true);
                return;
            }

            // The dynamic panel reads the tier after the current one, so at the last tier the
            // final tier's effects are listed as plain slots instead.
            if (relic.IsLastDynamicEffectReached())
            {
                SetUpEffects(regularSlots, relic.model.effectsTiers.Last().effect, EffectContextType.Building, relic.Id, false);
                SwitchContent(false, true);
                return;
            }

            // Refresh is handed over so the dynamic panel can trigger this selection again, which
            // switches to the plain list once the last tier is reached.
            dynamicPanel.SetUp(relic, Refresh);
            SwitchContent(true, false);
        }

        void Refresh()
        {
            if (relic.IsInvestigationFinished())
            {
                SetActive(false);
                return;
            }

            SetUpContent();
        }

        /// <summary>
        /// Each branch of SetUpContent turns on exactly one of the two views.
        /// </summary>
        void SwitchContent(bool dynamicOn, bool regularOn)
        {
            dynamicPanel.SetActive(dynamicOn);
            regularParent.SetActive(regularOn);
        }

        void SetUpPermanentMarker()
        {
            permanentMarker.SetActive(relic.model.areEffectsPermanent);
        }

        void Update()
        {
            if (relic.IsInvestigationFinished())
                SetActive(false);
        }

        void EditorSetUp()
        {
            EnsureComponent(regularParent, out regularParent, path: "Regular");
            EnsureComponent(dynamicPanel, out dynamicPanel, path: "Dynamic");
            EnsureComponent(permanentMarker, out permanentMarker, path: "PermanentMarker");
            EnsureArray(regularSlots, out regularSlots, path: "Regular");
        }
    }
}
