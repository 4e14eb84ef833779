/*
 * On consumption, adds the amount to the relics working speed bonus rate perk; each grant stacks.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Relics Working Speed")]
public class RelicsWorkingSpeedMetaRewardModel : BasePercentageMetaReward {

  protected override void OnConsume() {
    SO.MetaStateService.Perks.relicsWorkingSpeedBonusRate += amount;
  }

}
}
