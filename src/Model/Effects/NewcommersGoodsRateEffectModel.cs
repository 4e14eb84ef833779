/*
 * Adds a fractional amount to the shared newcommersGoodsRate in the state's effects while applied,
 * and subtracts it on removal, so copies sum. A positive amount counts as positive. The percentage
 * text with both flags off serves as both the label and the description value.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{

    [CreateAssetMenu( menuName = "Rendania/Effects/Newcommers Goods Rate" )]
    public class NewcommersGoodsRateEffectModel : EffectModel
    {

        public override bool IsPerk => true;
        public override bool IsPositive => amount > 0;
        protected override string FormatedDescription => TryFormat( description.Text, GetAmountText() );
        protected override string GetDescriptionInfo => "{0} - amount as %";

        /// <summary>
        /// Has no default, so 0 leaves the rate unchanged.
        /// </summary>
        public float amount;

        
        protected override void OnApply( EffectContextType contextType, int contextId ) =>
            SO.StateService.Effects.newcommersGoodsRate += amount;

        protected override void OnRemove( EffectContextType contextType, int contextId ) =>
            SO.StateService.Effects.newcommersGoodsRate -= amount;

        /// <summary>
        /// Both the label and the description use this unflagged form.
        /// </summary>
        public override string GetAmountText() => GetPercentage( amount, false, false );
        public override float GetFloatAmount() => amount;
        protected override Sprite GetDefaultIcon() => overrideIcon;
        protected override Color GetTypeColor() => GetAmountColor( amount );

        public override bool HasImpactOn( BuildingModel building ) => false;

    }
}
