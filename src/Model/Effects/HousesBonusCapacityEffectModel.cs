/*
 * Grants extra capacity to one house type through EffectsService.GrantHousesCapacity while
 * applied. On removal it takes the capacity back by granting the negated amount. The house also
 * fills the description's second slot, and it is the only building HasImpactOn reports.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{

    [CreateAssetMenu( menuName = "Rendania/Effects/Houses Bonus Capacity" )]
    public class HousesBonusCapacityEffectModel : EffectModel
    {

        public override bool IsPerk => true;
        public override bool IsPositive => amount > 0;
        /// <summary>
        /// house.displayName is read without a null check, so house must be set before the
        /// description is formatted.
        /// </summary>
        protected override string FormatedDescription => TryFormat( description.Text, GetRawAmountText(), house.displayName );


        public HouseModel house;
        public int amount = 1;


        protected override string GetDescriptionInfo => "{0} - amount, {1} - house name";


        protected override void OnApply( EffectContextType contextType, int contextId ) =>
            SO.EffectsService.GrantHousesCapacity( amount, house );

        /// <summary>
        /// Granting -amount undoes OnApply, so an apply followed by a remove with the same amount
        /// nets zero.
        /// </summary>
        protected override void OnRemove( EffectContextType contextType, int contextId ) =>
            SO.EffectsService.GrantHousesCapacity( -amount, house );

        public override string GetAmountText() => amount.ToString();
        protected override Sprite GetDefaultIcon() => overrideIcon;
        protected override Color GetTypeColor() => GetAmountColor( amount );

        /// <summary>
        /// Compares by reference, so this is true only for the exact HouseModel asset assigned to
        /// house.
        /// </summary>
        public override bool HasImpactOn( BuildingModel building ) => building == house;
    }
}
