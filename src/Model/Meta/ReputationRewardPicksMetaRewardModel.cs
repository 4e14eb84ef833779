/*
 * On consumption, adds the amount to the bonus reputation reward picks perk, stacking across
 * grants.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Reputation Reward Pick")]
public class ReputationRewardPicksMetaRewardModel : BaseFlatMetaReward {

  protected override void OnConsume() {
    SO.MetaStateService.Perks.bonusReputationRewardsPicks += amount;
  }

}
}
