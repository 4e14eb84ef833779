/*
 * On consumption, adds the amount to the newcomers goods bonus rate perk, stacking across grants.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Newcommers Goods Rate")]
public class NewcommersGoodsRateMetaRewardModel : BasePercentageMetaReward {

  protected override void OnConsume() {
    SO.MetaStateService.Perks.newcommersGoodsBonusRate += amount;
  }

}
}
