/*
 * Turns on the secondary storage haulers perk flag when consumed; repeat grants keep it true.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Secondary Storage Haulers")]
public class SecondaryStorageHaulersMetaRewardModel : SimpleMetaReward, IPreviewableModel {

  protected override void OnConsume() {
    SO.MetaStateService.Perks.secondaryStorageHaulersEnabled = true;
  }

}
}
