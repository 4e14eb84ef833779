/*
 * On consumption, adds the amount to the bonus trader merchandise slots perk, stacking across
 * grants.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Trader Merch Amount")]
public class TraderMerchAmountMetaRewardModel : BaseFlatMetaReward {

  protected override void OnConsume() {
    SO.MetaStateService.Perks.bonusTraderMerchSlots += amount;
  }

}
}
