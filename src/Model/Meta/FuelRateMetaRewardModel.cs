/*
 * On consumption, adds the amount to the fuel consumption bonus rate perk, stacking across grants.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Fuel Rate")]
public class FuelRateMetaRewardModel : BasePercentageMetaReward, IPreviewableModel {

  protected override void OnConsume() {
    SO.MetaStateService.Perks.fuelConsumptionBonusRate += amount;
  }

}
}
