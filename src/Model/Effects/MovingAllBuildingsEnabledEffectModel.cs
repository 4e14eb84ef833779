/*
 * Enables moving of all buildings while applied by registering an enabler under the effect's Name
 * with EffectsService. On removal it withdraws that enabler under the same Name, so the two calls
 * pair by that key.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{

    [CreateAssetMenu( menuName = "Rendania/Effects/Moving All Buildings Enabled" )]
    public class MovingAllBuildingsEnabledEffectModel : EffectModel
    {

        public override bool IsPerk => true;
        public override bool IsPositive => true;


        protected override void OnApply( EffectContextType contextType, int contextId ) =>
            SO.EffectsService.EnableAllBuildingsMoving( Name );


        /// <summary>
        /// Must pass the same Name as OnApply so that the matching enabler is withdrawn.
        /// </summary>
        protected override void OnRemove( EffectContextType contextType, int contextId ) =>
            SO.EffectsService.RemoveAllBuildingsMovingEnabler( Name );


        public override string GetAmountText() => null;
        protected override Sprite GetDefaultIcon() => overrideIcon;
        /// <summary>
        /// Uses the common positive colour from settings rather than an amount-based colour, since
        /// there is no amount.
        /// </summary>
        protected override Color GetTypeColor() => SO.Settings.RewardColorCommonPositive;

        public override bool HasImpactOn( BuildingModel building ) => false;

    }
}
