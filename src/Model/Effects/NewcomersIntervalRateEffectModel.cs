/*
 * Adds a fractional amount to the shared newcomersIntervalRate in the state's effects while
 * applied, and subtracts it on removal. A positive amount counts as positive here. The description
 * uses the percentage text with both flags set.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{

    [CreateAssetMenu( menuName = "Rendania/Effects/Newcomers Interval Rate" )]
    public class NewcomersIntervalRateEffectModel : EffectModel
    {

        public override bool IsPerk => true;
        public override bool IsPositive => amount > 0;
        /// <summary>
        /// Uses GetAmountText, so the description carries the formatting chosen by the true flags.
        /// </summary>
        protected override string FormatedDescription => TryFormat( description.Text, GetAmountText() );
        protected override string GetDescriptionInfo => "{0} - amount as %";


        /// <summary>
        /// Has no default, so 0 leaves the rate unchanged.
        /// </summary>
        public float amount;


        protected override void OnApply( EffectContextType contextType, int contextId ) =>
            SO.StateService.Effects.newcomersIntervalRate += amount;

        protected override void OnRemove( EffectContextType contextType, int contextId ) =>
            SO.StateService.Effects.newcomersIntervalRate -= amount;

        public override string GetAmountText() => GetPercentage( amount, true, true );
        /// <summary>
        /// The form with both flags off, available to callers of GetRawAmountText even though this
        /// class's description does not use it.
        /// </summary>
        public override string GetRawAmountText() => GetPercentage( amount, false, false );
        public override float GetFloatAmount() => amount;
        protected override Sprite GetDefaultIcon() => overrideIcon;
        protected override Color GetTypeColor() => GetAmountColor( amount );

        public override bool HasImpactOn( BuildingModel building ) => false;

    }
}
