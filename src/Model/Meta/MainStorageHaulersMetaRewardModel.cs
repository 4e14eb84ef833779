/*
 * Turns on the main storage haulers perk flag when consumed; repeat grants keep it true.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Main Storage Haulers")]
public class MainStorageHaulersMetaRewardModel : SimpleMetaReward, IPreviewableModel {

  protected override void OnConsume() {
    SO.MetaStateService.Perks.mainStorageHaulersEnabled = true;
  }

}
}
