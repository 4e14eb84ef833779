/*
 * Turns on the rainpunk perk flag when consumed; repeat grants keep it true.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Rainpunk")]
public class RainpunkMetaRewardModel : SimpleMetaReward, IPreviewableModel {

  protected override void OnConsume() {
    SO.MetaStateService.Perks.rainpunkEnabled = true;
  }

}
}
