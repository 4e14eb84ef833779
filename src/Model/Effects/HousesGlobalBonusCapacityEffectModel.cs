/*
 * Adds the same capacity bonus to every house through EffectsService.GrantGlobalHousesCapacity
 * while applied. On removal it withdraws the bonus by granting the negated amount. It has no
 * target house, so HasImpactOn matches any HouseModel.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{

    [CreateAssetMenu( menuName = "Rendania/Effects/Houses Global Bonus Capacity" )]
    public class HousesGlobalBonusCapacityEffectModel : EffectModel
    {

        public override bool IsPerk => true;
        /// <summary>
        /// Only an amount above zero counts as positive; 0 does not.
        /// </summary>
        public override bool IsPositive => amount > 0;
        protected override string FormatedDescription => TryFormat( description.Text, GetRawAmountText());

        public int amount = 1;

        protected override string GetDescriptionInfo => "{0} - amount";

        protected override void OnApply(
            EffectContextType contextType,
            int contextId ) =>
            SO.EffectsService.GrantGlobalHousesCapacity( amount );

        protected override void OnRemove(
            EffectContextType contextType,
            int contextId ) =>
            SO.EffectsService.GrantGlobalHousesCapacity( -amount );

        /// <summary>
        /// Plain ToString keeps the minus sign, so -1 shows as "-1" here, while the raw text shows
        /// "1".
        /// </summary>
        public override string GetAmountText() => amount.ToString();
        /// <summary>
        /// Both format sections print digits without a sign, so 2 and -2 both give "2".
        /// </summary>
        public override string GetRawAmountText() => amount.ToString( "0;0;" );
        public override int GetIntAmount() => amount;
        protected override Sprite GetDefaultIcon() => overrideIcon;
        protected override Color GetTypeColor() => GetAmountColor( amount );

        /// <summary>
        /// A type test, so any HouseModel, including subclasses, counts.
        /// </summary>
        public override bool HasImpactOn( BuildingModel building ) => building is HouseModel;
    }
}
