/*
 * Wiki list entry for one trader. SetUp stores the trader and the click callback, then activates
 * and fills the slot. The overrides read the icon, unlock state and unlock level from the stored
 * trader, so they depend on SetUp having run. A click passes the slot itself to the callback.
 */
using System;
using Rendania.Model;
using Rendania.Model.Trade;
using UnityEngine;

namespace Rendania.View.UI.Wiki {
  public class WikiTraderSlot : WikiSlot {

    TraderModel trader;
    Action<WikiTraderSlot> callback;

    public TraderModel Trader => trader;

    public void SetUp(TraderModel trader, Action<WikiTraderSlot> callback) {
      this.trader = trader;
      this.callback = callback;
      SetActive(true);
      SetUpText(trader.displayName.Text);
      SetUpSlot();
      SetAsLast();
    }

    protected override Sprite GetIcon() => trader.icon;
    protected override bool IsUnlocked() => MetaConditionsService.IsUnlocked(trader);
    protected override int GetUnlockLevel() => MetaConditionsService.GetUnlockLevel(trader);
    protected override void OnClick() => callback.Invoke(this);
  }
}
