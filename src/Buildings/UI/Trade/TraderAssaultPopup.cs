/*
 * Asks the player to confirm an assault on a trader. Requests arrive on a blackboard stream. Each
 * request stores its callback and shows the trader's icon. Confirm runs that callback and then
 * hides the popup, while cancel only hides it. AddTo ties every subscription to this component's
 * lifetime.
 */
using Rendania.Model.Trade;
using Rendania.Services;
using Rendania.View.Popups;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI.Trade
{
  public class TraderAssaultPopup : Popup
  {
    [SerializeField] Image icon;
    [SerializeField] Button confirmButton;
    [SerializeField] Button cancelButton;

    /// <summary>
    /// Replaced by each request, so confirming always runs the latest request's callback.
    /// </summary>
    System.Action onAssaultPicked;

    protected override void Start()
    {
      StartButtons();
      PrepareForEvents();
      // Subscriptions are made before the base popup starts.
      base.Start();
    }

    void PrepareForEvents() => GameMB.GameBlackboardService.TraderAssaultPopupRequested
                                     .Subscribe(Show)
                                     .AddTo(this);

    void StartButtons()
    {
      confirmButton.OnClickAsObservable()
                   .Subscribe(Confirm)
                   .AddTo(this);
      cancelButton.OnClickAsObservable()
                  .Subscribe(Hide)
                  .AddTo(this);
    }

    void Show(TraderAssaultRequest request)
    {
      onAssaultPicked = request.onAssaultPicked;
      SetUpTrader(GetVisitFromRequest(request));
      AnimateShow();
    }

    void SetUpTrader(TraderModel trader)
    {
      icon.sprite = trader.icon;
    }

    /// <summary>
    /// Despite its name, this returns the trader model looked up from the visit's trader
    /// identifier.
    /// </summary>
    TraderModel GetVisitFromRequest(TraderAssaultRequest request)
      => MB.Settings.GetTrader(request.visit.trader);

    void Confirm()
    {
      // The callback runs before the popup hides, so it may open another popup first.
      onAssaultPicked();
      Hide();
    }

    protected override GameObject GetMainParent() => content.gameObject;

    protected override void EditorSetUp()
    {
      EnsureComponent(icon, out icon, "Content/Icon");
      EnsureComponent(confirmButton, out confirmButton, "Content/ConfirmButton");
      EnsureComponent(cancelButton, out cancelButton, "Content/CancelButton");

      base.EditorSetUp();
    }
  }
}
