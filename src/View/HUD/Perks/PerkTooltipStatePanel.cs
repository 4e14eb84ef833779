/*
 * Base for a perk-tooltip panel that lists active hooked-effect states. It filters StateService's
 * active hooked effects by model name and by whether they are removal hooks, writes one preview
 * line per state into a fixed set of text slots, and records how many rows it shows. Subclasses
 * choose the hook kind and the preview text. PerkTooltip reads the recorded count for padding and
 * placement, and a deactivated panel reports zero.
 */
using Rendania.Model;
using Rendania.Model.Effects;
using Rendania.Model.State;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rendania.View.HUD.Perks
{
    public abstract class PerkTooltipStatePanel : GameMB
    {
        [SerializeField] private SimpleTextSlot[] slots = default;
        [SerializeField] private VerticalLayout layout = default;

        private int activeSlots;
        private PerkState state;
        private EffectModel effect;

        protected abstract bool IsRemoval { get; }

        protected abstract bool HasPreview(HookedEffectModel model);
        protected abstract string GetPreviewText(
            HookedEffectModel hookedEffect,
            HookedEffectState hookState);

        public void SetUp(PerkState state, EffectModel effect)
        {
            this.state = state;
            this.effect = effect;

            UpdateStates();
        }

        private void UpdateStates()
        {
            // Composite effects flagged for nested preview are shown through their nested effect,
            // whose Name selects the states. Other effects match on the perk state's name.
            if (effect is CompositeEffectModel rootEffect
              && rootEffect.hasNestedStatePreview)
            {
                SetUpHookedState(
                    rootEffect.GetNestedEffectForStatePreview(),
                    GetHooksStates(rootEffect.GetNestedEffectForStatePreview().Name)
                    );
            }
            else
            {
                SetUpHookedState(
                    effect,
                    GetHooksStates(state.name)
                    );
            }
        }

        private void SetUpHookedState(EffectModel effect, IEnumerable<HookedEffectState> effectsStates)
        {
            // With no matching states or no preview, the panel hides and reports zero rows.
            if (effectsStates.Count() == 0)
            {
                Deactivate(0);
                return;
            }
            var hookedEffect = effect as HookedEffectModel;
            if (!HasPreview(hookedEffect))
            {
                Deactivate(0);
                return;
            }

            var shownSlots = 0;
            foreach (var hookState in effectsStates)
            {
                // Once every slot is used, the remaining states are skipped.
                if (shownSlots >= slots.Length)
                    continue;
                slots[shownSlots++].SetUp(
                    shownSlots == slots.Length
                    ? "..."
                    : GetPreviewText(hookedEffect, hookState));
            }

            this.HideRest(slots, shownSlots);
            SetLayout();
            Activate(shownSlots);
        }

        private void SetLayout()
        {
            layout.Rebuild(slots);
        }

        private IEnumerable<HookedEffectState> GetHooksStates(string model)
        {
            return StateService.HookedEffects.activeEffects
                    .Where(e => e.model == model && IsRemoval == e.isRemovalHook);
        }

        public float GetActiveSlots()
        {
            return activeSlots;
        }

        private void Activate(int activeSlots)
        {
            this.activeSlots = activeSlots;
            SetActive(true);
        }

        private void Deactivate(int activeSlots)
        {
            this.activeSlots = activeSlots;
            SetActive(false);
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(layout, out layout);
            this.EnsureArray(slots, out slots);
        }
    }
}
