/*
 * Turns on the mine upgrades perk flag when consumed; repeat grants keep it true.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Mine Upgrade Unlock")]
public class MineUpgradesUnlockMetaRewardModel : SimpleMetaReward, IPreviewableModel {

  protected override void OnConsume() {
    SO.MetaStateService.Perks.mineUpgradesEnabled = true;
  }

}
}
