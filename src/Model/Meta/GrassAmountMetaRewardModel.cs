/*
 * On consumption, adds the amount to the grass amount bonus ratio perk, stacking across grants.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Grass Amount")]
public class GrassAmountMetaRewardModel : BasePercentageMetaReward, IPreviewableModel {

  protected override void OnConsume() {
    SO.MetaStateService.Perks.grassAmountBonusRatio += amount;
  }

}
}
