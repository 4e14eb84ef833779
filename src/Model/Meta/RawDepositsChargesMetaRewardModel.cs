/*
 * On consumption, adds the amount to the raw deposits charges bonus perk, stacking across grants.
 */
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Raw Deposits Charges")]
public class RawDepositsChargesMetaRewardModel : BaseFlatMetaReward {

  protected override void OnConsume() {
    SO.MetaStateService.Perks.rawDepositsChargesBonus += amount;
  }

}
}
