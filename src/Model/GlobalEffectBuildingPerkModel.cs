/*
 * Building perk that applies a wrapped EffectModel in the building's own context, keyed by the
 * building's Id, and removes it with the same context and Id. Positivity, the icon fallback, the
 * description and every amount text are read from the effect.
 */
using System.Collections.Generic;
using UnityEngine;
using Rendania.Buildings;
using Rendania.Model.Effects;

namespace Rendania.Model
{
    [CreateAssetMenu(menuName = "Rendania/Buildings Perks/Global Effect")]
    public class GlobalEffectBuildingPerkModel : BuildingPerkModel
    {
        public EffectModel effect;
        
        public override bool IsPositive => effect.IsPositive;

        /// <summary>
        /// Reports the description as visible only when formatDescription is off; with it on, the
        /// description is the effect's own.
        /// </summary>
        protected override bool DescriptionVisable => !formatDescription;

        public override Sprite GetIcon() => icon ? icon : effect.GetIcon();

        protected override string GetFormatedDescription(Building building)
        {
            return effect.Description;
        }

        protected override void OnApply(Building building)
        {
            // OnRemove passes the same context type and Id, which keeps apply and remove
            // symmetric.
            effect.Apply(EffectContextType.Building, building.Id);
        }

        protected override void OnRemove(Building building)
        {
            effect.Remove(EffectContextType.Building, building.Id);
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
