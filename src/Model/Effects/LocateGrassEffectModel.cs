/*
 * Raises the count of requested grass locations in the state's effects while applied, and lowers
 * it on removal. Each change fires OnGrassLocationRequested. The amount field comes from
 * BaseAmountEffectModel.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{

    [CreateAssetMenu( menuName = "Rendania/Effects/Locate Grass" )]
    public class LocateGrassEffectModel : BaseAmountEffectModel
    {

        public override bool IsPerk => false;
        public override bool IsPositive => true;


        protected override void OnApply( EffectContextType contextType, int contextId )
        {
            SO.StateService.Effects.requestedGrassLocation += amount;
            // Fired after the counter changes, so a subscriber that reads requestedGrassLocation
            // during the notification sees the new value.
            SO.EffectsService.OnGrassLocationRequested.OnNext();
        }

        protected override void OnRemove( EffectContextType contextType, int contextId )
        {
            SO.StateService.Effects.requestedGrassLocation -= amount;
            // The event fires on removal as well, so listeners also receive lowered counts.
            SO.EffectsService.OnGrassLocationRequested.OnNext();
        }

        public override bool HasImpactOn( BuildingModel building ) => false;

    }
}
