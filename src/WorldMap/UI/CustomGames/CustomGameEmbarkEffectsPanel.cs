/*
 * Builds the grid of embark effect slots from the content's embark effect ids and tracks which of
 * them are picked. SetUp must run before SetLayout, because SetUpSlots iterates the effects list
 * that SetUp fills. Clicks toggle an effect in the picked list, and GetEmbarkEffects returns a
 * copy of that list.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using Rendania.View;
using UnityEngine;

namespace Rendania.WorldMap.UI.CustomGames
{
    public class CustomGameEmbarkEffectsPanel : MB
    {
        [SerializeField] private GridLayout layout;
        [SerializeField] private List<CustomGameEmbarkEffectSlot> slots;

        private List<EffectModel> effects;
        private List<EffectModel> picked = new List<EffectModel>();

        public void SetUp()
        {
            CreateDefaultEffects();
            SetUpSlots();
        }

        private void CreateDefaultEffects()
        {
            effects = MetaStateService.Content.embarkEffects.Select(Settings.GetEffect).ToList();
        }

        private void SetUpSlots()
        {
            int index = 0;

            foreach (EffectModel effect in effects)
            {
                // Slots are reused by index or created when missing, and each one takes its
                // highlight from the current picked list.
                this.GetOrCreate(slots, index++).SetUp(effect, IsPicked(effect), OnSlotClicked);
            }

            layout.Rebuild(slots, index);
            // Slots past the effect count are hidden; for example, 5 slots and 3 effects leave
            // slots 3 and 4 hidden.
            this.HideRest(slots, index);
        }

        private void OnSlotClicked(EffectModel effect)
        {
            // Toggling by membership means repeated clicks never add the same effect twice.
            if (IsPicked(effect))
            {
                picked.Remove(effect);
            }
            else
            {
                picked.Add(effect);
            }
        }

        private bool IsPicked(EffectModel effect)
            => picked.Contains(effect);

        public List<EffectModel> GetEmbarkEffects()
            => picked.ToList();

        public void SetLayout(List<string> effects)
        {
            // Replaces the picked list with the layout's effect ids resolved through Settings,
            // then redraws so the highlights match.
            this.picked = effects.Select(Settings.GetEffect).ToList();
            SetUpSlots();
        }

        private void EditorSetUp()
        {
            this.EnsureArray(slots, out slots);
            this.EnsureComponent(layout, out layout, "Slots");
        }
    }
}
