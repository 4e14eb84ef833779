/*
 * On consumption, adds the amount to the global extra production chance perk; each grant stacks on
 * the previous total.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Global Extra Production Chance")]
public class GlobalExtraProductionChanceMetaRewardModel : BasePercentageMetaReward, IPreviewableModel {

  protected override void OnConsume() {
    SO.MetaStateService.Perks.globalExtraProductionChanceBonus += amount;
  }

}
}
