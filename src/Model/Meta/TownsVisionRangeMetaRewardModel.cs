/*
 * Grants the amount as bonus towns vision range through the meta perks service on consumption.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Towns Vision Range")]
public class TownsVisionRangeMetaRewardModel : BaseFlatMetaReward, IPreviewableModel {

  protected override void OnConsume() {
    SO.MetaPerksService.GrantBonusTownsVision(amount);
  }

}
}
