/*
 * Grants the amount as bonus preparation points through the meta perks service when consumed.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Preparation Points")]
public class PreparationPointsMetaRewardModel : BaseFlatMetaReward, IPreviewableModel {

  protected override void OnConsume() {
    SO.MetaPerksService.GrantBonusPreparationPoints(amount);
  }

}
}
