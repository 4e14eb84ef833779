/*
 * Turns on the timed orders perk flag when consumed; repeat grants keep it true.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Timed Orders Activation")]
public class TimedOrdersMetaRewardModel : SimpleMetaReward, IPreviewableModel {

  protected override void OnConsume() {
    SO.MetaStateService.Perks.timedOrdersEnabled = true;
  }

}
}
