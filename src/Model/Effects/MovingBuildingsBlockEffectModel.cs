/*
 * Blocks the moving of buildings while applied by registering a block under the effect's Name with
 * EffectsService. On removal it lifts that block under the same Name, so the calls pair by that
 * key.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{

    [CreateAssetMenu( menuName = "Rendania/Effects/Moving Buildings Block" )]
    public class MovingBuildingsBlockEffectModel : EffectModel
    {

        public override bool IsPerk => true;
        public override bool IsPositive => false;


        protected override void OnApply( EffectContextType contextType, int contextId ) =>
            SO.EffectsService.BlockBuildingsMoving( Name );


        /// <summary>
        /// Must use the same Name as OnApply so that this effect's own block is removed.
        /// </summary>
        protected override void OnRemove( EffectContextType contextType, int contextId ) =>
            SO.EffectsService.RemoveBuildingsMovingBlock( Name );


        /// <summary>
        /// There is no amount, so the label is null.
        /// </summary>
        public override string GetAmountText() => null;
        protected override Sprite GetDefaultIcon() => overrideIcon;
        protected override Color GetTypeColor() => SO.Settings.RewardColorCommonNegative;

        public override bool HasImpactOn( BuildingModel building ) => false;

    }
}
