/*
 * Turns on the goals perk flag when consumed; repeated grants leave the flag set to true.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Goals Unlock")]
public class GoalsUnlockMetaRewardModel : SimpleMetaReward, IPreviewableModel {

  protected override void OnConsume() {
    SO.MetaStateService.Perks.goalsEnabled = true;
  }

}
}
