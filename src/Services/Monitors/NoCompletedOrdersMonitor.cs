/*
 * Alerts when no order has been completed for longer than a configured delay. Unlike the other
 * timed monitors, it keeps no timer and recomputes the elapsed time from order completion times on
 * every slow update. One alert is held in current.
 */
using Rendania.Model.Orders;
using Rendania.Services;

#nullable disable
namespace Rendania.Services.Monitors
{
  public class NoCompletedOrdersMonitor : GameMonitor
  {
    private MonitorAlert current;

    protected override void OnInit()
    {
    }

    protected override bool IsEnabled() => true;

    protected override bool ShouldBeActive()
    {
      return this.ShouldBeActiveForFlags(this.Config.noCompletedOrdersForceForFirstTut, this.Config.noCompletedOrdersForceForSecondTut) || (float) this.GetWonGamesAmount() < this.Config.noCompletedOrdersActiveUntilWinGames;
    }

    protected override void OnSlowUpdate()
    {
      this.CheckForHiding();
      this.CheckForShowing();
    }

    private void CheckForHiding()
    {
      if (!this.IsShowing() || !this.ShouldHide())
        return;
      this.HideAlert();
    }

    private void CheckForShowing()
    {
      if (this.IsShowing() || !this.IsEnabled() || !this.ShouldShow())
        return;
      this.ShowAlert(this.CreateAlert());
    }

    /// <summary>
    /// The alert hides as soon as the elapsed time falls back to the delay or below, which happens
    /// when an order completes.
    /// </summary>
    private bool ShouldHide() => !this.IsEnabled() || !this.ShouldShow();

    private bool ShouldShow()
    {
      return this.GetTimeSinceLastCompletedOrder() > this.Config.noCompletedOrdersShowDelay;
    }

    private void ShowAlert(MonitorAlert alert)
    {
      this.current = alert;
      this.AddAlert(alert);
    }

    private void HideAlert()
    {
      this.RemoveAlert(this.current);
      this.current = null;
    }

    private MonitorAlert CreateAlert()
    {
      return new MonitorAlert()
      {
        severity = this.Config.noCompletedOrdersSeverity,
        icon = this.Config.noCompletedOrdersIcon,
        text = this.Config.noCompletedOrdersAlert.Text,
        description = this.Config.noCompletedOrdersDescription.Text,
        showTime = this.GetShowTime(),
        clickCallback = alert => this.OnAlertClicked(alert)
      };
    }

    private void OnAlertClicked(MonitorAlert alert)
    {
      // During a tutorial a click highlights the orders button; otherwise it opens the orders
      // popup.
      if (Serviceable.TutorialService.IsAnyTutorial(Serviceable.Biome))
      {
        this.RequestIndicator(MonitorIndicatorLocation.OrdersButton);
      }
      else
      {
        Serviceable.GameBlackboardService.OrdersPopupRequested.OnNext(true);
      }
    }

    private bool IsShowing() => this.current != null;

    private float GetTimeSinceLastCompletedOrder()
    {
      // Starting at 0 means that, with no completed order, the elapsed time is the whole game time
      // so far.
      float lastCompletedTime = 0.0f;
      foreach (OrderState order in Serviceable.OrdersService.Orders)
      {
        if (order.completedTime > lastCompletedTime)
          lastCompletedTime = order.completedTime;
      }
      // Example: at game time 500, with the latest completion at 380 and a delay of 100, 120 > 100
      // shows the alert; completing an order at 500 makes it 0 and hides it.
      return Serviceable.GameTime - lastCompletedTime;
    }
  }
}
