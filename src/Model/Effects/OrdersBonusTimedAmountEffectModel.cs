/*
 * Adds amount to the shared bonusTimedOrdersAmount in the state's effects while applied, and
 * subtracts it on removal. Unlike the options effect, it is only unlocked when the meta perks have
 * timed orders enabled.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{

    [CreateAssetMenu( menuName = "Rendania/Effects/Orders Bonus Timed Amount" )]
    public class OrdersBonusTimedAmountEffectModel : EffectModel
    {

        public override bool IsPerk => true;
        public override bool IsPositive => amount > 0;


        public int amount = 1;
        public bool hideAmountText = true;
        
        
        protected override void OnApply( EffectContextType contextType, int contextId ) =>
            SO.StateService.Effects.bonusTimedOrdersAmount += amount;


        /// <summary>
        /// Subtracts the same amount OnApply added, so copies can be removed one at a time.
        /// </summary>
        protected override void OnRemove( EffectContextType contextType, int contextId ) =>
            SO.StateService.Effects.bonusTimedOrdersAmount -= amount;


        /// <summary>
        /// Returns null while hideAmountText is on; otherwise plain ToString keeps any minus sign.
        /// </summary>
        public override string GetAmountText() => hideAmountText ? null : amount.ToString();
        protected override Sprite GetDefaultIcon() => overrideIcon;
        protected override Color GetTypeColor() => GetAmountColor( amount );

        public override bool HasImpactOn( BuildingModel building ) => false;

        /// <summary>
        /// Both the base conditions and the meta flag must hold; with timed orders disabled, the
        /// effect stays locked.
        /// </summary>
        public override bool IsUnlocked() => base.IsUnlocked() && SO.MetaStateService.Perks.timedOrdersEnabled;
    }
}
