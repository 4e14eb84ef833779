/*
 * On consumption, adds the amount to the hearth sacrifice time bonus rate perk; each grant stacks.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Hearth Sacrafice Rate")]
public class HearthSacraficeTimeRateMetaRewardModel : BasePercentageMetaReward {

  protected override void OnConsume() {
    SO.MetaStateService.Perks.hearthSacraficeTimeBonusRate += amount;
  }

}
}
