/*
 * Adds the amount to the bonus embark goods amount perk when consumed, then rebuilds embark
 * bonuses so the change takes effect.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Embark Goods Amount")]
public class EmbarkGoodsAmountMetaRewardModel : BasePercentageMetaReward {

  protected override void OnConsume() {
    SO.MetaStateService.Perks.bonusEmbarkGoodsAmount += amount;
    SO.MetaStateService.RebuildEmbarkBonuses();
  }

}
}
