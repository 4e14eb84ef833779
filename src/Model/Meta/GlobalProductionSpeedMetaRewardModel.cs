/*
 * On consumption, adds the amount to the global production speed bonus rate perk; each grant
 * stacks.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Global Production Speed")]
public class GlobalProductionSpeedMetaRewardModel : BasePercentageMetaReward {

  protected override void OnConsume() {
    SO.MetaStateService.Perks.globalProductionSpeedBonusRate += amount;
  }

}
}
