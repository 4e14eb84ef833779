/*
 * Adjusts the shared leavingRate in the state's effects by a fractional amount while applied.
 * OnApply adds the amount and OnRemove subtracts it, so stacked copies combine by sum. Both texts
 * format the amount as a percentage through GetPercentage.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{

    [CreateAssetMenu( menuName = "Rendania/Effects/Leaving Rate" )]
    public class LeavingRateEffectModel : EffectModel
    {
        public override bool IsPerk => true;
        /// <summary>
        /// The default of -0.1 lowers the rate, which is the direction counted as positive.
        /// </summary>
        public override bool IsPositive => amount < 0;
        protected override string FormatedDescription => TryFormat( description.Text, GetRawAmountText() );
        protected override string GetDescriptionInfo => "{0} - amount in %";

        public float amount = -0.1f;
        
        protected override void OnApply( EffectContextType contextType, int contextId ) =>
            SO.StateService.Effects.leavingRate += amount;

        protected override void OnRemove( EffectContextType contextType, int contextId ) =>
            SO.StateService.Effects.leavingRate -= amount;

        public override string GetAmountText() => GetPercentage( amount );
        /// <summary>
        /// Passes false for both optional flags, as the other rate effects do for their raw text.
        /// This is the text that goes into the description.
        /// </summary>
        public override string GetRawAmountText() => GetPercentage( amount, false, false );
        /// <summary>
        /// Exposes the same float that OnApply adds, for callers that read GetFloatAmount.
        /// </summary>
        public override float GetFloatAmount() => amount;
        protected override Sprite GetDefaultIcon() => overrideIcon;
        protected override Color GetTypeColor() => GetAmountColor( amount, true );

        public override bool HasImpactOn( BuildingModel building ) => false;
    }
}
