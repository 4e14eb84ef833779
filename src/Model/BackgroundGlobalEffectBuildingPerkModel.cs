/*
 * Building perk that wraps an EffectModel and, when applied, hands it to BackgroundEffectsService
 * instead of applying it in the building's own context. Positivity, the icon fallback, the
 * description and every amount text come from the wrapped effect.
 */
using UnityEngine;
using Rendania.Buildings;

namespace Rendania.Model
{
    [CreateAssetMenu(menuName = "Rendania/Buildings Perks/Background Global Effect")]
    public class BackgroundGlobalEffectBuildingPerkModel : BuildingPerkModel
    {
        public EffectModel effect;

        public override bool IsPositive => effect.IsPositive;

        /// <summary>
        /// Reports the description as visible only when formatDescription is false; with formatting
        /// on, GetDescription yields the effect's description instead.
        /// </summary>
        protected override bool DescriptionVisable => !formatDescription;

        /// <summary>
        /// An icon set on this asset wins; if none is set, the effect's icon is used.
        /// </summary>
        public override Sprite GetIcon() => icon ? icon : effect.GetIcon();

        protected override string GetFormatedDescription(Building building)
        {
            return effect.Description;
        }

        protected override void OnApply(Building building)
        {
            BackgroundEffectsService.Apply(effect);
        }

        protected override void OnRemove(Building building)
        {
        }

        public override string GetAmountText()
        {
            return effect.GetAmountText();
        }

        public override string GetRawAmountText()
        {
            return effect.GetRawAmountText();
        }

        public override float GetFloatAmount()
        {
            return effect.GetFloatAmount();
        }

        public override int GetIntAmount()
        {
            return effect.GetIntAmount();
        }

        public override string GetTooltipFootnote()
        {
            return effect.GetTooltipFootnote();
        }
    }
}
