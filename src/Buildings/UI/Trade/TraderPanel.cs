/*
 * The main trading popup for a trading post. Show stores the visit, picks the building, and
 * chooses between the trade view and the empty-trader panel. It also locks the time scale and
 * claims the lower-right HUD space, and Hide releases both. In the trade view, two goods panels
 * build offers, and each change recomputes the balance bar and the confirm button. Confirming
 * completes the trade and rebuilds both panels from the new state. Assaulting goes through the
 * assault popup, which calls back into Assault, and the result is published for the result popup.
 * Stream subscriptions hide the panel when trade is blocked or the trader leaves, refresh it after
 * a purchase, and update the stay timer every frame.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model.State;
using Rendania.Model.Trade;
using Rendania.Services;
using Rendania.View.HUD;
using Rendania.View.Popups;
using Rendania.View.UI;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Rendania.Buildings.UI.Trade
{
  public class TraderPanel : Popup
  {
    [Header("Trader Refs")]
    [SerializeField] TradingGoodsPanel villagePanel;
    [SerializeField] TradingGoodsPanel traderPanel;
    [SerializeField] Button confirmButton;
    [SerializeField] Button cancelButton;
    [SerializeField] Button emptyCancelButton;
    [SerializeField] Button assaultButton;
    [SerializeField] BuildingMoveButton moveButton;
    [SerializeField] SimpleTooltipRemoteTrigger assaultButtonTooltipTrigger;
    [SerializeField] Image traderIcon;
    [SerializeField] GameObject topBar;
    [SerializeField] GameObject tradeContent;
    [SerializeField] EmptyTraderPanel noTraderPanel;
    [SerializeField] TradeBar traderBar;
    [SerializeField] TMP_Text nameText;
    [SerializeField] TMP_Text dialogueText;
    [SerializeField] TMP_Text labelText;
    [SerializeField] TMP_Text timeLeftText;

    TraderVisitState visit;
    Building building;

    /// <summary>
    /// Set in Start, so it is null until this panel's first Start.
    /// </summary>
    public static TraderPanel Instance { get; private set; }

    protected override void Start()
    {
      base.Start();
      Instance = this;
      StartButtons();
      StartTooltipTriggers();
      PrepareForEvents();
    }

    void StartButtons()
    {
      confirmButton.OnClickAsObservable()
                   .Subscribe(Cofirm)
                   .AddTo(this);
      cancelButton.OnClickAsObservable()
                  .Subscribe(Cancel)
                  .AddTo(this);
      emptyCancelButton.OnClickAsObservable()
                       .Subscribe(Cancel)
                       .AddTo(this);
      assaultButton.OnClickAsObservable()
                   .Subscribe(ShowAssaultPopup)
                   .AddTo(this);
    }

    void StartTooltipTriggers() => assaultButtonTooltipTrigger.SetUp(GetAssaultTooltipDesc);

    void PrepareForEvents()
    {
      // Only a blocked value closes the panel. An unblock event is ignored.
      GameMB.GameBlackboardService.OnTraderBlocked
            .Where(isBlocked => isBlocked)
            .WhenActive(GetMainParent())
            .Subscribe(_ => Hide())
            .AddTo(this);

      GameMB.TradeService.OnTraderDepartured
            .WhenActive(GetMainParent())
            .Subscribe(_ => Hide())
            .AddTo(this);

      // IsTraderActive is false while the empty panel shows or the popup is hidden, because
      // activeInHierarchy also needs the parents active. Purchase refreshes and the timer only run
      // while trades are shown.
      GameMB.TradeService.OnWaresBought
            .Where(IsTraderActive)
            .Subscribe(_ => OnMerchandiseBought())
            .AddTo(this);

      MB.RXService.EveryUpdate()
         .Where(IsTraderActive)
         .Subscribe(_ => UpdateTimeLeft())
         .AddTo(this);
    }

    /// <summary>
    /// visit may be null. The panel then falls back to the first trading post and the empty-trader
    /// view, and it shows the top bar.
    /// </summary>
    public void Show(TraderVisitState visit, bool playShowAnim = true)
    {
      this.visit = visit;

      SetUpBuilding();
      SetUpContent();
      SetUpMoveButton();
      SetUpTopBar();
      PlayOpenSound();
      RequestHudPart();
      AnimateShow(playShowAnim);
      Register();
    }

    /// <summary>
    /// Uses the visit's source building when it still exists. Otherwise it uses the first
    /// registered trading post.
    /// </summary>
    void SetUpBuilding()
    {
      building = visit != null && GameMB.BuildingsService.HasBuilding(visit.sourceId)
        ? GameMB.BuildingsService.GetBuilding(visit.sourceId)
        : GameMB.BuildingsService.TradingPosts.Values.First();
    }

    void SetUpContent()
    {
      if (!HasActiveTrader())
      {
        SetUpNoTraderPanel();
        SwitchContent(false);
        return;
      }

      SetUpTrader(GetCurrentTrader());
      SwitchContent(true);
      SetUpPanels();
      UpdateOffer();
    }

    void SetUpMoveButton() => moveButton.SetUp(building, Hide);

    /// <summary>
    /// Extra visits hide the top bar.
    /// </summary>
    void SetUpTopBar() => topBar.SetActive(visit == null || !visit.isExtra);

    /// <summary>
    /// After a purchase the village's stock may have changed. The village offer is validated
    /// against it, both amount sliders are closed, and the balance is recomputed.
    /// </summary>
    void OnMerchandiseBought()
    {
      GameMB.TradeService.ValidateVillageOffer(villagePanel.Offer);
      villagePanel.Refresh();
      villagePanel.HideSlider();
      traderPanel.HideSlider();
      UpdateOffer();
    }

    void UpdateOffer()
    {
      UpdateBar();
      UpdateButton();
    }

    void SetUpNoTraderPanel() => noTraderPanel.SetUp(visit, GetCurrentTrader(), Hide);

    void SwitchContent(bool isTrader)
    {
      tradeContent.SetActive(isTrader);
      noTraderPanel.SetActive(!isTrader);
    }

    void SetUpPanels()
    {
      // The village panel gets an empty effects map, and the trader panel gets the visit's
      // effects. Both call UpdateOffer on every change.
      villagePanel.SetUp(visit,
                         CreateVillageOffer(),
                         new Dictionary<string, bool>(),
                         GetAutoAmount,
                         UpdateOffer);
      traderPanel.SetUp(visit, CreateTraderOffer(), visit.effects, GetAutoAmountForTrader, UpdateOffer);
    }

    int GetAutoAmount(string goodName)
      => GameMB.TradeService.GetAutoTradeAmount(goodName, villagePanel.Offer, traderPanel.Offer);

    int GetAutoAmountForTrader(string goodName)
      => GameMB.TradeService.GetAutoTradeAmountForTrader(goodName, villagePanel.Offer, traderPanel.Offer);

    TradingOffer CreateVillageOffer() => new TradingOffer(GameMB.TradeService.GetVillageOffer(visit).ToArray());

    TradingOffer CreateTraderOffer() => new TradingOffer(visit.goods);

    /// <summary>
    /// PlayFailedClickSound is handed over with the lock. Hide releases the lock with the same key,
    /// this.
    /// </summary>
    void Register()
      => GameMB.TimeScaleService.Lock(this, PlayFailedClickSound);

    public void Cancel()
    {
      PlayCancelSound();
      Hide();
      // Cleared after Hide so the move button's setup during Hide still has it.
      building = null;
    }

    void Cofirm()
    {
      // The balance is asserted only in debug assertion mode. Otherwise the button's interactable
      // state, set from the same check, is the only guard.
      if (DebugModes.Assertions)
      {
        Assert.IsTrue(traderBar.IsAccepted());
      }

      FinalizeTrade();
      PlayConfirmSound();
      // Runs after the trade so both offers are rebuilt from the post-trade goods, and UpdateOffer
      // then resets the bar and button.
      SetUpPanels();
      UpdateOffer();
    }

    void FinalizeTrade()
      => GameMB.TradeService.CompleteTrade(visit, villagePanel.Offer, traderPanel.Offer);

    /// <summary>
    /// Every exit, including block, departure, assault and move, goes through here, so the HUD
    /// space and time-scale lock are always released before the popup closes.
    /// </summary>
    public override void Hide()
    {
      ReleaseHudPart();
      GameMB.TimeScaleService.Release(this);
      base.Hide();
    }

    /// <summary>
    /// Assault is passed as the callback, so the trader is attacked only if the player confirms in
    /// the assault popup.
    /// </summary>
    void ShowAssaultPopup()
      => GameMB.GameBlackboardService.TraderAssaultPopupRequested
               .OnNext(new TraderAssaultRequest(visit, Assault));

    void Assault()
    {
      // Runs the assault and publishes its result before this panel hides.
      ShowAssaultResultPopup(GameMB.TradeService.AssaultTrader(visit));
      Hide();
    }

    void ShowAssaultResultPopup(TraderAssaultResult result)
      => GameMB.GameBlackboardService.TraderAssaultResultPopupRequested
               .OnNext(result);

    /// <summary>
    /// Read each time the tooltip shows. It uses the generic text when the trader can be assaulted,
    /// and otherwise the trader's own locked reason.
    /// </summary>
    string GetAssaultTooltipDesc()
    {
      if (GetCurrentTrader().canAssault)
      {
        return GetText("GameUI_TraderPanel_AssaultButton_Tooltip");
      }

      return GetCurrentTrader().assaultLockedTooltipText.Text;
    }


    void UpdateBar() => traderBar.UpdateValue(villagePanel.Offer, traderPanel.Offer);

    void UpdateButton() => confirmButton.interactable = traderBar.IsAccepted();

    void SetUpTrader(TraderModel trader)
    {
      SetUpAvatar(trader);
      SetUpTexts(trader);
      SetUpAssaultButton(trader);
    }

    void SetUpAvatar(TraderModel trader) => traderIcon.sprite = trader.icon;

    void SetUpTexts(TraderModel trader)
    {
      nameText.SetText(trader.displayName);
      dialogueText.SetText(trader.dialogue);
      labelText.SetText(trader.label.displayName);
    }

    void SetUpAssaultButton(TraderModel trader)
    {
      assaultButton.interactable = trader.canAssault;
      // A null material restores the default. A disabled button is drawn in greyscale.
      assaultButton.image.material = assaultButton.interactable ? null : MB.Prefabs.UIGreyscaleMaterial;
    }

    void RequestHudPart()
    {
      GameMB.HUDService.RequestSpace(HUDPart.LowerRight, this);
    }

    void ReleaseHudPart()
      => GameMB.HUDService.ReleaseSpace(HUDPart.LowerRight, this);

    void PlayOpenSound()
    {
      MB.SoundsManager.PlaySoundEffect(MB.Sounds.TraderPanelOpened);
      if (HasActiveTrader())
        MB.SoundsManager.PlaySoundEffect(GetCurrentTrader().panelOpenedSound?.GetNext());
    }

    void PlayConfirmSound()
    {
      MB.SoundsManager.PlaySoundEffect(MB.Sounds.TraderTransactionCompleted);
      // Not guarded by HasActiveTrader, since it only runs from Confirm, which is reachable only
      // in the trade view. The null-conditional skips traders without a transaction sound.
      MB.SoundsManager.PlaySoundEffect(GetCurrentTrader().transactionSound?.GetNext());
    }

    void PlayCancelSound()
    {
      MB.SoundsManager.PlaySoundEffect(MB.Sounds.TraderTransactionCanceled);
      if (HasActiveTrader())
        MB.SoundsManager.PlaySoundEffect(GetCurrentTrader().panelClosedSound?.GetNext());
    }

    bool IsTraderActive()
      => tradeContent.gameObject.activeInHierarchy;

    /// <summary>
    /// Shows how long the trader stays, as a minutes and seconds timer.
    /// </summary>
    void UpdateTimeLeft() => timeLeftText.text = MB.RichTextService.GetMinSecTimer(GameMB.TradeService.GetStayingTimeLeft(visit));

    TraderModel GetCurrentTrader()
    {
      if (visit == null)
        return null;
      return MB.Settings.GetTrader(visit.trader);
    }

    bool HasActiveTrader()
    {
      if (visit == null)
        return false;
      // An extra visit always counts as present. The main trader counts only while the trade
      // service reports it in the village.
      return visit.isExtra || GameMB.TradeService.IsMainTraderInTheVillage();
    }

    protected override GameObject GetMainParent() => content.gameObject;

    protected override void EditorSetUp()
    {
      // The base setup runs first, then Content is resolved before the paths under it.
      base.EditorSetUp();

      EnsureComponent(content, out content, "Content");
      EnsureComponent(topBar, out topBar, "TopBar");
      EnsureComponent(tradeContent, out tradeContent, "Content/TradeContent");
      EnsureComponent(noTraderPanel, out noTraderPanel, "Content/NoTraderContent");
      EnsureComponent(villagePanel, out villagePanel, "Content/TradeContent/VillagePanel");
      EnsureComponent(traderPanel, out traderPanel, "Content/TradeContent/TraderPanel");
      EnsureComponent(traderBar, out traderBar, "Content/TradeContent/TradeBar");
      EnsureComponent(confirmButton, out confirmButton, "Content/TradeContent/ConfirmButton");
      EnsureComponent(cancelButton, out cancelButton, "Content/TradeContent/CancelButton");
      EnsureComponent(traderIcon, out traderIcon, "Content/TradeContent/TraderIcon/Mask/Icon");
      EnsureComponent(emptyCancelButton, out emptyCancelButton, "Content/NoTraderContent/CancelButton");
      EnsureComponent(assaultButton, out assaultButton, "Content/TradeContent/AssaultButton");
      EnsureComponent(assaultButtonTooltipTrigger, out assaultButtonTooltipTrigger,
                      "Content/TradeContent/AssaultButton");
      EnsureComponent(nameText, out nameText, "Content/TradeContent/Merchant/Name");
      EnsureComponent(dialogueText, out dialogueText, "Content/TradeContent/Merchant/Dialogue");
      EnsureComponent(labelText, out labelText, "Content/TradeContent/Merchant/Label");
      EnsureComponent(timeLeftText, out timeLeftText, "Content/TradeContent/TimeLeft");
      EnsureComponent(moveButton, out moveButton, "Content/MoveButton");
    }
  }
}
