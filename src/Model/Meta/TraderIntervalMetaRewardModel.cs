/*
 * On consumption, adds the amount to the traders interval bonus rate perk; each grant stacks.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Trader Interval")]
public class TraderIntervalMetaRewardModel : BasePercentageMetaReward, IPreviewableModel {

  protected override void OnConsume() {
    SO.MetaStateService.Perks.tradersIntervalBonusRate += amount;
  }

}
}
