/*
 * On consumption, adds the amount to the global building storage bonus perk, stacking across
 * grants.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Global Building Storage")]
public class GlobalBuildingStorageMetaRewardModel : BaseFlatMetaReward {

  protected override void OnConsume() {
    SO.MetaStateService.Perks.globalBuildingStorageBonus += amount;
  }

}
}
