/*
 * On consumption, adds the amount to the global capacity bonus perk, stacking across grants.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Global Capacity")]
public class GlobalCapacityMetaRewardModel : BaseFlatMetaReward {

  protected override void OnConsume() {
    SO.MetaStateService.Perks.globalCapacityBonus += amount;
  }

}
}
