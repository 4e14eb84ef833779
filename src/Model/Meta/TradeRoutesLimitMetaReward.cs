/*
 * On consumption, adds the amount to the bonus trade routes limit perk, stacking across grants.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Trade Routes Limit")]
public class TradeRoutesLimitMetaReward : BaseFlatMetaReward, IPreviewableModel {

  protected override void OnConsume() {
    SO.MetaStateService.Perks.bonusTradeRoutesLimit += amount;
  }
}
}
