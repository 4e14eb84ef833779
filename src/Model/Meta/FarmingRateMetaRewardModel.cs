/*
 * On consumption, adds the amount to the farming bonus rate perk, stacking across grants.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Farming Rate")]
public class FarmingRateMetaRewardModel : BasePercentageMetaReward {

  protected override void OnConsume() {
    SO.MetaStateService.Perks.farmingBonusRate += amount;
  }

}
}
