/*
 * Registers a leaving block under the effect's Name through EffectsService.BlockLeaving while
 * applied. On removal, RemoveLeavingBlock lifts it under the same Name, so the two calls pair by
 * that key.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{

    [CreateAssetMenu( menuName = "Rendania/Effects/Leaving Block" )]
    public class LeavingBlockEffectModel : EffectModel
    {
        
        public override bool IsPerk => true;
        public override bool IsPositive => true;


        protected override void OnApply( EffectContextType contextType, int contextId ) => SO.EffectsService.BlockLeaving( Name );


        /// <summary>
        /// Must pass the same Name as OnApply so that the matching block is removed.
        /// </summary>
        protected override void OnRemove( EffectContextType contextType, int contextId ) => SO.EffectsService.RemoveLeavingBlock( Name );


        /// <summary>
        /// There is no amount, so the label is null rather than a number.
        /// </summary>
        public override string GetAmountText() => null;
        protected override Sprite GetDefaultIcon() => overrideIcon;
        protected override Color GetTypeColor() => SO.Settings.RewardColorCommonNegative;

        public override bool HasImpactOn( BuildingModel building ) => false;

    }
}
