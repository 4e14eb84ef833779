/*
 * On consumption, adds the amount to the bonus season rewards amount perk, stacking across grants.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Season Rewards Amount")]
public class SeasonRewardsAmountMetaRewardModel : BaseFlatMetaReward {

  protected override void OnConsume() {
    SO.MetaStateService.Perks.bonusSeasonRewardsAmount += amount;
  }

}
}
