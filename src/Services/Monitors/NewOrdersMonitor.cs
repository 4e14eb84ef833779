/*
 * Shows a dismissible alert once orders have stayed unseen for a configured delay, holding the
 * single alert in current. Each slow update advances the timer, then hides, then shows.
 */
#nullable disable
namespace Rendania.Services.Monitors
{
  public class NewOrdersMonitor : GameMonitor
  {
    private MonitorAlert current;
    private float timeWithNewOrders;

    protected override void OnInit()
    {
    }

    protected override bool IsEnabled() => true;

    protected override bool ShouldBeActive()
    {
      // Active while either tutorial force flag applies or the won-games count is below
      // newOrdersActiveUntilWinGames; with a threshold of 3, a player with 2 wins gets it and one
      // with 3 does not.
      return this.ShouldBeActiveForFlags(this.Config.newOrdersForceForFirstTut, this.Config.newOrdersForceForSecondTut) || (float) this.GetWonGamesAmount() < this.Config.newOrdersActiveUntilWinGames;
    }

    protected override void OnSlowUpdate()
    {
      this.UpdateTime();
      this.CheckForHiding();
      this.CheckForShowing();
    }

    private void UpdateTime()
    {
      // The timer grows by the slow delta while any order is unseen and drops to 0 when none is,
      // so the delay restarts from zero every time.
      this.timeWithNewOrders = Serviceable.OrdersService.IsAnyOrderUnseen() ? this.timeWithNewOrders + this.GetSlowDeltaTime() : 0.0f;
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
    /// Hiding ignores the timer: the alert goes as soon as every order has been seen.
    /// </summary>
    private bool ShouldHide() => !this.IsEnabled() || !Serviceable.OrdersService.IsAnyOrderUnseen();

    private bool ShouldShow()
    {
      return this.timeWithNewOrders >= this.Config.newOrdersShowDelay && Serviceable.OrdersService.IsAnyOrderUnseen();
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
        severity = this.Config.newOrdersSeverity,
        icon = this.Config.newOrdersIcon,
        text = this.Config.newOrdersAlert.Text,
        description = this.Config.newOrdersDescription.Text,
        canBeDismissed = true,
        showTime = this.GetShowTime(),
        clickCallback = alert => this.OnAlertClicked(alert)
      };
    }

    private void OnAlertClicked(MonitorAlert alert)
    {
      // During a tutorial the click points at the orders button instead of opening the orders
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
  }
}
