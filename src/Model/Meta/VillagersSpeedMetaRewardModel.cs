/*
 * On consumption, adds the amount to the global speed bonus rate perk; each grant adds to the
 * running total.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Villagers Speed")]
public class VillagersSpeedMetaRewardModel : BasePercentageMetaReward, IPreviewableModel {

  protected override void OnConsume() {
    SO.MetaStateService.Perks.globalSpeedBonusRate += amount;
  }

}
}
