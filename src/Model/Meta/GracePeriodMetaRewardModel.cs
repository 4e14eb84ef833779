/*
 * On consumption, adds the amount to the bonus grace period perk, stacking across grants.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Grace Period")]
public class GracePeriodMetaRewardModel : BaseFlatMetaReward {

  protected override void OnConsume() {
    SO.MetaStateService.Perks.bonusGracePeriod += amount;
  }

}
}
