/*
 * Shows a trader visit that is still on its way, or explains why no trader can come. SetUp stores
 * the visit, trader and close callback, then switches between the trader view (name, icon, price
 * to force arrival) and a message-only view. Unity's per-frame Update, which is also called
 * directly after setup and after forcing, refreshes the travel bar, the force button's
 * interactable flag and the arrival timer. The force button's tooltip reads that interactable flag
 * to pick its text, so it depends on Update having run.
 */
using System;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Model.Trade;
using Rendania.View.HUD;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI.Trade
{
  public class EmptyTraderPanel : GameMB
  {
    [SerializeField] GameObject mainContent;
    [SerializeField] GameObject noTraderContent;

    [SerializeField] Image icon;
    [SerializeField] Slider progressBar;
    [SerializeField] TMP_Text nameText;
    [SerializeField] TMP_Text descText;
    [SerializeField] TMP_Text noTraderText;
    [SerializeField] TMP_Text forcePriceText;
    [SerializeField] TMP_Text timeText;
    [SerializeField] SimpleTooltipRemoteTrigger forceButtonTooltipTrigger;
    [SerializeField] Button forceButton;
    [SerializeField] Button closeButton;

    /// <summary>
    /// All three are null until SetUp runs. Update does nothing while visit is null.
    /// </summary>
    TraderVisitState visit;
    TraderModel trader;
    Action hideCallback;

    void Start()
    {
      StartButtons();
      StartTooltipTrigger();
    }

    void StartButtons()
    {
      // The method group binds the delegate held in hideCallback when Start runs. SetUp must
      // supply it first, and later SetUp calls don't rebind the close button.
      closeButton.onClick.AddListener(hideCallback.Invoke);
      forceButton.onClick.AddListener(ForceArrival);
    }

    /// <summary>
    /// Both texts are passed as functions, so the tooltip is worked out each time it shows and
    /// reflects the button's current state.
    /// </summary>
    void StartTooltipTrigger() => forceButtonTooltipTrigger.SetUp(() => GetText("GameUI_TraderPanel_ForceButton_Tooltip_Header"),
                                                                  () => GetText(GetForceButtonTooltipTextKey()));

    public void SetUp(TraderVisitState visit, TraderModel trader, Action hideCallback)
    {
      this.visit = visit;
      this.trader = trader;
      this.hideCallback = hideCallback;

      SetUpContent();
    }

    /// <summary>
    /// A missing trader and blocked trading take the same path: only the message view is shown and
    /// the trader fields are left untouched.
    /// </summary>
    void SetUpContent()
    {
      if (NoTrader())
      {
        SetNoTraderText();
        SwitchContent(false);
        return;
      }

      SetUpTrader();
      SetUpForceButton();
      SwitchContent(true);
      // Fills the bar, button and timer at once instead of waiting for the next frame.
      Update();
    }

    bool NoTrader() => trader == null ||
                       TradeService.IsTradingBlocked();

    void SetUpTrader()
    {
      nameText.text = GetText("GameUI_TraderPanel_TraderHeader", trader.displayName);
      descText.text = trader.description.Text;
      icon.sprite = trader.icon;
    }

    /// <summary>
    /// "0.##" drops trailing zeros and keeps at most two decimals, so 12.0 shows "12", 12.5 shows
    /// "12.5" and 3.456 shows "3.46".
    /// </summary>
    void SetUpForceButton() => forcePriceText.text = TradeService.GetForceArrivalPrice().ToString("0.##");

    /// <summary>
    /// An effect that blocks trade takes precedence. Otherwise the missing trader is shown as
    /// traders being scared.
    /// </summary>
    void SetNoTraderText()
    {
      if (EffectsService.IsTradeBlocked())
      {
        ShowTraderBlockedText();
        return;
      }

      ShowFearText();
    }

    void ShowFearText() => noTraderText.text = GetText("GameUI_TraderPanel_ScaredTraders");

    void ShowTraderBlockedText()
      => noTraderText.text = GetText("GameUI_TraderPanel_BlockedTraders",
                                     EffectsService.GetEffectsDisplayList(StateService.Effects.traderLocks));

    void SwitchContent(bool hasTrader)
    {
      mainContent.SetActive(hasTrader);
      noTraderContent.SetActive(!hasTrader);
    }

    void ForceArrival()
    {
      TradeService.ForceArrival();
      // Refreshes at once so the button and timer reflect the forced arrival in the same frame.
      Update();
    }

    void Update()
    {
      if (visit == null)
      {
        return;
      }

      UpdateProgressBar();
      UpdateForceButton();
      UpdateTimeText();
    }

    void UpdateProgressBar()
      => progressBar.value = visit.travelProgress;

    void UpdateForceButton()
      => forceButton.interactable = TradeService.CanForceArrival();

    /// <summary>
    /// During the Storm season, if the trader arrives before the season changes, a storm message
    /// replaces the countdown. For example, 30 s left with 90 s to the season change shows the
    /// message, and 120 s left shows the timer.
    /// </summary>
    void UpdateTimeText()
    {
      float timeLeftTo = TradeService.GetTimeLeftTo(visit);
      if (CalendarService.Season == Season.Storm && timeLeftTo
                                                  < CalendarService.GetTimeTillNextSeasonChange())
      {
        timeText.text = GetText("GameUI_TraderPanel_ForceButton_Tooltip_Desc_Storm");
        return;
      }

      timeText.text = RichTextService.GetMinSecTimer(timeLeftTo);
    }

    /// <summary>
    /// Checks run in order, so the first match wins. An enabled button gives the default text.
    /// Otherwise storm, then payment or game end, and finally "too late" as the fallback.
    /// </summary>
    string GetForceButtonTooltipTextKey()
    {
      if (forceButton.interactable)
      {
        return "GameUI_TraderPanel_ForceButton_Tooltip_Desc_Default";

      }

      if (IsStormClose())
      {
        return "GameUI_TraderPanel_ForceButton_Tooltip_Desc_Storm";

      }

      if (NotEnoughToPay())
      {
        return "GameUI_TraderPanel_ForceButton_Tooltip_Desc_NotEnoughToPay";
      }

      return "GameUI_TraderPanel_ForceButton_Tooltip_Desc_TooLate";
    }

    bool IsStormClose()
      => CalendarService.Season == Season.Storm ||
         TradeService.IsStormTooCloseToForce();

    /// <summary>
    /// Also true once the game is finished, so that case shares the "not enough to pay" text.
    /// </summary>
    bool NotEnoughToPay()
      => !TradeService.CanPayForceArrivalPrice() ||
         ReputationService.IsGameFinished();

    /// <summary>
    /// Resolves each reference from its child path under this object, then hides the panel. The
    /// tooltip trigger and force button come from the same child.
    /// </summary>
    void EitorSetUp()
    {
      EnsureComponent(mainContent, out mainContent, "MainContent");
      EnsureComponent(noTraderContent, out noTraderContent, "NoTraderContent");

      EnsureComponent(icon, out icon, "MainContent/Icon");
      EnsureComponent(progressBar, out progressBar, "MainContent/ProgressBar");
      EnsureComponent(nameText, out nameText, "MainContent/Name");
      EnsureComponent(descText, out descText, "MainContent/Desc");
      EnsureComponent(forcePriceText, out forcePriceText, "MainContent/ForceButton/IconParent/BG/Price");
      EnsureComponent(timeText, out timeText, "MainContent/ProgressBar/TimeText");
      EnsureComponent(noTraderText, out noTraderText, "NoTraderContent/Desc");
      EnsureComponent(forceButtonTooltipTrigger, out forceButtonTooltipTrigger, "MainContent/ForceButton");
      EnsureComponent(forceButton, out forceButton, "MainContent/ForceButton");
      EnsureComponent(closeButton, out closeButton, "Shared/CloseButton");

      SetActive(false);
    }
  }
}
