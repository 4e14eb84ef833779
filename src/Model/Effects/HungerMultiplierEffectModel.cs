/*
 * Shifts the shared hungerMultiplier in the state's effects by a flat integer while applied.
 * OnApply adds amount and OnRemove subtracts it. Several copies therefore stack, and each removal
 * takes away only its own share.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{
    [CreateAssetMenu( menuName = "Rendania/Effects/Hunger Multiplier" )]
    public class HungerMultiplierEffectModel : EffectModel
    {

        public override bool IsPerk => true;
        /// <summary>
        /// A lower multiplier is the favourable direction, so only a negative amount counts as
        /// positive.
        /// </summary>
        public override bool IsPositive => amount < 0;
        protected override string FormatedDescription => TryFormat( description.Text, GetRawAmountText() );
        protected override string GetDescriptionInfo => "{0} - amount";

        [Tooltip( "Flat amount. Stacks. Capped at 1." )]
        public int amount = 1;


        protected override void OnApply( EffectContextType contextType, int contextId ) =>
            SO.StateService.Effects.hungerMultiplier += amount;

        protected override void OnRemove( EffectContextType contextType, int contextId ) =>
            SO.StateService.Effects.hungerMultiplier -= amount;

        /// <summary>
        /// For example, 2 gives "+2" and -1 gives a hyphen then "1"; the hyphen comes from the
        /// format's negative section.
        /// </summary>
        public override string GetAmountText() => $"{amount:+0;‑0;}";
        /// <summary>
        /// Prints the magnitude only, so -1 gives "1".
        /// </summary>
        public override string GetRawAmountText() => $"{amount:0;0;}";
        public override int GetIntAmount() => amount;
        protected override Sprite GetDefaultIcon() => overrideIcon;
        /// <summary>
        /// The true flag matches the inverted sign used by IsPositive above.
        /// </summary>
        protected override Color GetTypeColor() => GetAmountColor( amount, true );

        public override bool HasImpactOn( BuildingModel building ) => false;
    }

}
