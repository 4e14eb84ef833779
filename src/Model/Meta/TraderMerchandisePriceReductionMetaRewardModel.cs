/*
 * Subtracts the amount from the merchandise price bonus rate when consumed, so an amount of 10
 * lowers that rate by 10.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Trader Merchandise Price Reduction")]
public class TraderMerchandisePriceReductionMetaRewardModel : BasePercentageMetaReward, IPreviewableModel {

  protected override void OnConsume() {
    SO.MetaStateService.Perks.traderMerchandisePriceBonusRates -= amount;
  }

}
}
