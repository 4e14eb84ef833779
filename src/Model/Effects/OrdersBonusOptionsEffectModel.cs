/*
 * Adds amount to the shared bonusOrdersOptions count in the state's effects while applied, and
 * subtracts it on removal, so copies sum. The amount label is hidden by default through
 * hideAmountText.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{

    [CreateAssetMenu( menuName = "Rendania/Effects/Orders Bonus Options" )]
    public class OrdersBonusOptionsEffectModel : EffectModel
    {

        public override bool IsPerk => true;
        public override bool IsPositive => amount > 0;


        public int amount = 1;
        public bool hideAmountText = true;
        

        protected override void OnApply( EffectContextType contextType, int contextId ) =>
            SO.StateService.Effects.bonusOrdersOptions += amount;


        /// <summary>
        /// Subtracts the same amount OnApply added, so an apply and remove pair nets zero.
        /// </summary>
        protected override void OnRemove( EffectContextType contextType, int contextId ) =>
            SO.StateService.Effects.bonusOrdersOptions -= amount;


        /// <summary>
        /// With hideAmountText on, the default, the label is null; with it off, plain ToString
        /// gives, for example, "1" or "-1".
        /// </summary>
        public override string GetAmountText() => hideAmountText ? null : amount.ToString();
        protected override Sprite GetDefaultIcon() => overrideIcon;
        protected override Color GetTypeColor() => GetAmountColor( amount );

        public override bool HasImpactOn( BuildingModel building ) => false;
    }
}
