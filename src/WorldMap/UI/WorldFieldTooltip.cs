/*
 * Main tooltip for a world field. The header shows the biome name and the field's minimum
 * difficulty. Below it are every effect on the field (modifiers influencing its cubic position,
 * biome effects and early effects), listed negatives first. The negative-modifier rewards come
 * next. The fragments and meta-currency rewards are computed for one difficulty: the last picked
 * one if it meets the field's minimum, otherwise the minimum.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using Rendania.View.HUD;
using Rendania.WorldMap.UI.FieldPanel;
using TMPro;
using UnityEngine;

namespace Rendania.WorldMap.UI
{
    public class WorldFieldTooltip : Tooltip, IWorldObject
    {
        [SerializeField] private TMP_Text nameText;
        [SerializeField] private TMP_Text descText;
        [SerializeField] private SealFragmentsSlot fragmentsSlot;
        [SerializeField] private NegativeModifierRewardsSlot negativeModifierRewardsSlot;
        [SerializeField] private List<EffectSlot> fieldEffects;
        [SerializeField] private List<MetaCurrencySlot> metaCurrenciesSlots;

        private WorldField field;

        public void Show(RectTransform target, WorldField field, TooltipSettings settings)
        {
            this.field = field;
            SetUpHeader();
            SetUpEffects();
            SetUpNegativeModifierRewards();
            SetUpFragments();
            SetUpFoot();
            AnimateShow(target, settings);
        }

        private void SetUpHeader()
        {
            nameText.SetText(field.Biome.displayName);
            descText.SetText(GetText("WorldUI_FieldTooltip_MinDifficulty",
                this.GetWorldMapService().GetMinDifficultyFor(field).GetDisplayName()));
        }

        private void SetUpEffects()
        {
            // OrderBy on a bool puts false before true, so negative effects come first. The sort
            // is stable, so each group keeps its modifiers, effects, early-effects order.
            var effects = MB.WorldStateService.GetModifiersInfluencing(field.CubicPos)
                .Select(m => MB.Settings.GetModifier(m).effect)
                .Concat(field.Biome.effects)
                .Concat(field.Biome.earlyEffects)
                .OrderBy(e => e.IsPositive);
            var index = 0;
            foreach (var effect in effects)
                this.GetOrCreate(fieldEffects, index++).SetUp(effect, effect.IsPositive);
            this.HideRest(fieldEffects, index);
        }

        /// <summary>
        /// The fragments shown are the win reward of the same difficulty that is used for the
        /// currency rewards.
        /// </summary>
        private void SetUpFragments() => fragmentsSlot.SetUp(GetLastPickedDifficulty().sealFramentsForWin);

        private void SetUpNegativeModifierRewards() => negativeModifierRewardsSlot.SetUp(field);

        private void SetUpFoot()
        {
            var index = 0;
            // Currencies are computed for this position at the chosen difficulty; slots beyond the
            // count are hidden.
            foreach (var def in MB.MetaEconomyService.GetCurrenciesFor(field.CubicPos, GetLastPickedDifficulty()))
                this.GetOrCreate(metaCurrenciesSlots, index++).SetUp(def, false);
            this.HideRest(metaCurrenciesSlots, index);
        }

        /// <summary>
        /// With a required index of 2, a last pick of 4 returns 4 and a last pick of 1 returns 2.
        /// If no difficulty has the stored index, picked is null and the required one is returned.
        /// </summary>
        private DifficultyModel GetLastPickedDifficulty()
        {
            var required = this.GetWorldMapService().GetMinDifficultyFor(field);
            var picked = MB.Settings.difficulties
                .FirstOrDefault(d => d.index == MB.MetaStateService.Gameplay.lastPickedDifficlty);
            if (picked != null && required.index <= picked.index)
                return picked;
            return required;
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();

            this.EnsureComponent(nameText, out nameText, "Content/Header/Name");
            this.EnsureComponent(descText, out descText, "Content/Header/Desc");
            this.EnsureComponent(fragmentsSlot, out fragmentsSlot, "Content/Fragments");
            this.EnsureComponent(negativeModifierRewardsSlot, out negativeModifierRewardsSlot, "Content/ModifierRewards");
            this.EnsureArray(fieldEffects, out fieldEffects);
            this.EnsureArray(metaCurrenciesSlots, out metaCurrenciesSlots);
        }
    }
}
