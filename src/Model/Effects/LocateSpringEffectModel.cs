/*
 * Raises the count of requested spring locations in the state's effects while applied, and lowers
 * it on removal. Each change fires OnSpringsLocationRequested. The amount field comes from
 * BaseAmountEffectModel.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{

    [CreateAssetMenu( menuName = "Rendania/Effects/Locate Springs" )]
    public class LocateSpringEffectModel : BaseAmountEffectModel
    {

        public override bool IsPerk => false;
        public override bool IsPositive => true;


        protected override void OnApply( EffectContextType contextType, int contextId )
        {
            SO.StateService.Effects.requestedSpringsLocation += amount;
            // Fired after the counter changes, so a subscriber that reads requestedSpringsLocation
            // during the notification sees the updated count.
            SO.EffectsService.OnSpringsLocationRequested.OnNext();
        }

        protected override void OnRemove( EffectContextType contextType, int contextId )
        {
            SO.StateService.Effects.requestedSpringsLocation -= amount;
            // Also fires on removal, so listeners must handle a count that went down.
            SO.EffectsService.OnSpringsLocationRequested.OnNext();
        }
        
        public override bool HasImpactOn( BuildingModel building ) => false;

    }
}
