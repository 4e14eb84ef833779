/*
 * Reward that unlocks a trader by adding its name to the persistent traders list. Unlike race
 * rewards, it does not rebuild embark bonuses.
 */
using Rendania.Model.Trade;
using UnityEngine;

namespace Rendania.Model.Meta {
[CreateAssetMenu(menuName = "Rendania/Meta Rewards/Trader Unlock")]
public class TraderMetaRewardModel : MetaRewardModel {

  public TraderModel trader;

  public override string DisplayName => trader.displayName.Text;
  public override string Description => trader.description.Text;
  public override Sprite Icon => trader?.icon;
  public override bool IsPerk => true;

  protected override void OnConsume() {
    // A trader missing from settings is logged and not added. A name already listed is skipped, so
    // there are no duplicates.
    if (!SO.Settings.ContainsTrader(trader.Name)) {
      Log.Error(trader.Name + " is inactive but set as a reward!");
      return;
    }

    if (!SO.MetaStateService.Content.traders.Contains(trader.Name)) {
      SO.MetaStateService.Content.traders.Add(trader.Name);
    }
  }

  public override string GetAmountText() { return null; }

}
}
