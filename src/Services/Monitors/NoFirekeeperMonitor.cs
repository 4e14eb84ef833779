/*
 * Alerts when the main hearth has had no workers for longer than a configured delay, gated by the
 * no-firekeeper client preference. A timer grows while the hearth is unstaffed and resets
 * otherwise. One alert is held in current, and each slow update runs the timer, hide and show
 * steps in that order.
 */
using Rendania.Buildings;
using Rendania.Services;
using System.Linq;

#nullable disable
namespace Rendania.Services.Monitors
{
  public class NoFirekeeperMonitor : GameMonitor
  {
    private MonitorAlert current;
    private float timeWithoutFirekeeper;

    protected override void OnInit()
    {
    }

    protected override bool IsEnabled() => Serviceable.ClientPrefsService.AlertsNoFirekeeper.Value;

    protected override void OnSlowUpdate()
    {
      this.UpdateTime();
      this.CheckForHiding();
      this.CheckForShowing();
    }

    private void UpdateTime()
    {
      this.timeWithoutFirekeeper = NoFirekeeperMonitor.HasNoFirekeeper() ? this.timeWithoutFirekeeper + this.GetSlowDeltaTime() : 0.0f;
    }

    private void CheckForHiding()
    {
      // The alert is kept only while enabled and ShouldShow still holds, so a worker joining the
      // hearth resets the timer and hides the alert in the same update.
      if (!this.IsShowing() || this.IsEnabled() && this.ShouldShow())
        return;
      this.HideAlert();
    }

    private void CheckForShowing()
    {
      if (this.IsShowing() || !this.IsEnabled() || !this.ShouldShow())
        return;
      this.ShowAlert(this.CreateAlert());
    }

    private void ShowAlert(MonitorAlert alert)
    {
      this.current = alert;
      this.AddAlert(this.current);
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
        icon = this.Config.noFirekeeperIcon,
        severity = this.Config.noFirekeeperSeverity,
        text = this.Config.noFirekeeperAlert.Text,
        description = this.Config.noFirekeeperDescription.Text,
        showTime = this.GetShowTime(),
        clickCallback = a => this.OnAlertClicked(a)
      };
    }

    private void OnAlertClicked(MonitorAlert a)
    {
      // The click focuses the first entry enumerated from the Hearths map.
      this.Focus(Serviceable.BuildingsService.Hearths.First<System.Collections.Generic.KeyValuePair<int, Hearth>>().Value);
    }

    private void Focus(Hearth hearth) => Serviceable.GameInputService.Focus(hearth, true);

    private bool IsShowing() => this.current != null;

    private bool ShouldShow()
    {
      return this.IsEnabled() && this.timeWithoutFirekeeper > this.Config.noFirekeeperShowDelay && NoFirekeeperMonitor.HasNoFirekeeper();
    }

    private static bool HasNoFirekeeper()
    {
      // A worker count of zero at the main hearth is the only condition checked.
      return Serviceable.BuildingsService.GetMainHearth().CountWorkers() == 0;
    }
  }
}
