/*
 * Alerts when newcomers have been waiting longer than a configured delay, gated by the newcomers
 * client preference. One alert is held in current, and each slow update advances the waiting timer
 * before the hide and show checks.
 */
#nullable disable
namespace Rendania.Services.Monitors
{
  public class NewcomersMonitor : GameMonitor
  {
    private MonitorAlert current;
    private float timeWithNewcomers;

    protected override void OnInit()
    {
    }

    protected override bool IsEnabled()
    {
      return Serviceable.ClientPrefsService.AlertsNewcomers.Value;
    }

    protected override bool ShouldBeActive()
    {
      // Active while a tutorial force flag applies or fewer games have been won than
      // newcomersActiveUntilWinGames.
      return this.ShouldBeActiveForFlags(this.Config.newcomersForceForFirstTut, this.Config.newcomersForceForSecondTut) || (float) this.GetWonGamesAmount() < this.Config.newcomersActiveUntilWinGames;
    }

    protected override void OnSlowUpdate()
    {
      this.UpdateTime();
      this.CheckForHiding();
      this.CheckForShowing();
    }

    private void UpdateTime()
    {
      // Example: with newcomersShowDelay 10 and a slow delta of 2, the timer reaches 10 on the
      // fifth update while newcomers wait, and >= lets the alert show then. Any update without
      // waiting newcomers resets it to 0.
      this.timeWithNewcomers = this.AreNewcomersWaiting() ? this.timeWithNewcomers + this.GetSlowDeltaTime() : 0.0f;
    }

    private void CheckForHiding()
    {
      if (!this.IsShowing() || !this.ShouldHide())
        return;
      this.HideAlert();
    }

    private void CheckForShowing()
    {
      if (this.IsShowing() || !this.ShouldShow())
        return;
      this.ShowAlert(this.CreateAlert());
    }

    /// <summary>
    /// Turning the preference off or the newcomers leaving removes the alert whatever the timer
    /// holds.
    /// </summary>
    private bool ShouldHide() => !this.IsEnabled() || !this.AreNewcomersWaiting();

    private bool ShouldShow()
    {
      return this.IsEnabled() && this.timeWithNewcomers >= this.Config.newcomersShowDelay && this.AreNewcomersWaiting();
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
        severity = this.Config.newcomersSeverity,
        icon = this.Config.newcomersIcon,
        text = this.Config.newcomersAlert.Text,
        description = this.Config.newcomersDescription.Text,
        canBeDismissed = true,
        showTime = this.GetShowTime(),
        clickCallback = alert => this.OnAlertClicked(alert)
      };
    }

    private void OnAlertClicked(MonitorAlert alert)
    {
      // Outside tutorials the click opens the newcomers popup and passes it the current newcomers.
      if (Serviceable.TutorialService.IsAnyTutorial(Serviceable.Biome))
      {
        this.RequestIndicator(MonitorIndicatorLocation.NewcomersButton);
      }
      else
      {
        Serviceable.GameBlackboardService.OnNewcomersPopupRequested.OnNext(Serviceable.NewcomersService.GetCurrentNewcomers());
      }
    }

    private bool IsShowing() => this.current != null;

    private bool AreNewcomersWaiting()
    {
      return Serviceable.GameServices.NewcomersService.AreNewcomersWaitning();
    }
  }
}
