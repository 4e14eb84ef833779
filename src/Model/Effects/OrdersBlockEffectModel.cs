/*
 * Blocks orders while applied by registering the effect's Name with EffectsService.BlockOrders. On
 * removal, RemoveOrdersBlock lifts the block under the same Name, so the calls pair by that key.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Effects
{

    [CreateAssetMenu( menuName = "Rendania/Effects/Orders Block" )]
    public class OrdersBlockEffectModel : EffectModel
    {

        public override bool IsPerk => true;
        public override bool IsPositive => false;


        protected override void OnApply( EffectContextType contextType, int contextId ) =>
            SO.EffectsService.BlockOrders( Name );


        /// <summary>
        /// Must use the same Name as OnApply so that this effect's own block is lifted.
        /// </summary>
        protected override void OnRemove( EffectContextType contextType, int contextId ) =>
            SO.EffectsService.RemoveOrdersBlock( Name );


        public override string GetAmountText() => null;
        protected override Sprite GetDefaultIcon() => overrideIcon;
        /// <summary>
        /// There is no amount, so the colour is the fixed common negative colour from settings.
        /// </summary>
        protected override Color GetTypeColor() => SO.Settings.RewardColorCommonNegative;

        public override bool HasImpactOn( BuildingModel building ) => false;
    }
}
