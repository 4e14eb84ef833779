/*
 * Blocks the trader, trade routes, or both while the effect is active, using the effect's Name as
 * the key of the block. OnRemove lifts the same blocks by the same key. The two flags must not
 * change between apply and remove, or a block is left in place or a removal is issued for a block
 * that was never placed.
 */
using UnityEngine;

namespace Rendania.Model.Effects
{
  [CreateAssetMenu(menuName = "Rendania/Effects/Trade Block")]
  public class TradeBlockEffectModel : BaseSimpleEffectModel
  {
    public bool blockTrader = true;
    public bool blockRoutes = true;

    public override bool IsPositive => false;

    protected override void OnApply(EffectContextType contextType, int contextId)
    {
      if (blockTrader)
        SO.EffectsService.BlockTrade(Name);
      
      if (blockRoutes)
        SO.EffectsService.BlockTradeRoutes(Name);
    }

    protected override void OnRemove(EffectContextType contextType, int contextId)
    {
      if (blockTrader)
        SO.EffectsService.RemoveTradeBlock(Name);
      
      if (blockRoutes)
        SO.EffectsService.RemoveTradeRoutesBlock(Name);
    }

    protected override Color GetTypeColor() => SO.Settings.RewardColorCommonNegative;
  }
}
