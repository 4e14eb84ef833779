/*
 * On consumption, adds the amount to the reputation penalty bonus rate perk; each grant stacks on
 * the previous total.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Reputation Penalty Rate")]
public class ReputationPenaltyRateMetaRewardModel : BasePercentageMetaReward, IPreviewableModel {

  protected override void OnConsume() {
    SO.MetaStateService.Perks.reputationPenaltyBonusRate += amount;
  }

}
}
