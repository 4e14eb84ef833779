/*
 * On consumption, adds the amount to the trader sell price bonus rate perk; each grant stacks.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Trader Sell Price Rate")]
public class TraderSellPriceMetaRewardModel : BasePercentageMetaReward, IPreviewableModel {

  protected override void OnConsume() {
    SO.MetaStateService.Perks.traderSellPriceBonusRates += amount;
  }

}
}
