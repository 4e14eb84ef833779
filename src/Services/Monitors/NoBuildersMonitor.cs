/*
 * Alerts when construction sites exist but no villager holds the default profession, once that
 * shortage has lasted past a configured delay. The timer counts only while the default-profession
 * count is zero. The alert is hidden once such a villager appears or no constructions remain. One
 * alert is held in current.
 */
using Rendania.Buildings;
using Rendania.Services;
using System;
using System.Linq;

#nullable disable
namespace Rendania.Services.Monitors
{
  public class NoBuildersMonitor : GameMonitor
  {
    private MonitorAlert current;
    private float timeWithoutBuilders;

    protected override void OnInit()
    {
    }

    protected override bool IsEnabled() => true;

    protected override bool ShouldBeActive()
    {
      return this.ShouldBeActiveForFlags(this.Config.noBuildersForceForFirstTut, this.Config.noBuildersForceForSecondTut) || (float) this.GetWonGamesAmount() < this.Config.noBuildersActiveUntilWinGames;
    }

    protected override void OnSlowUpdate()
    {
      this.UpdateTime();
      this.CheckForHiding();
      this.CheckForShowing();
    }

    private void UpdateTime()
    {
      // Any default-profession villager resets the timer to 0; otherwise it grows by the slow
      // delta, even when there are no constructions.
      this.timeWithoutBuilders = Serviceable.VillagersService.GetDefaultProfessionAmount() > 0 ? 0.0f : this.timeWithoutBuilders + this.GetSlowDeltaTime();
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

    private bool ShouldHide()
    {
      return !this.IsEnabled() || Serviceable.VillagersService.GetDefaultProfessionAmount() > 0 || Serviceable.BuildingsService.Constructions.Count == 0;
    }

    private bool ShouldShow()
    {
      // The delay must be exceeded strictly: with a delay of 5, a timer of exactly 5 does not show
      // the alert yet.
      return this.IsEnabled() && this.timeWithoutBuilders > this.Config.noBuildersShowDelay && Serviceable.VillagersService.GetDefaultProfessionAmount() == 0 && Serviceable.BuildingsService.Constructions.Count > 0;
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
        icon = this.Config.noBuildersIcon,
        severity = this.Config.noBuildersSeverity,
        text = this.Config.noBuildersAlert.Text,
        description = this.GetText(this.Config.noBuildersDescription.key, Serviceable.InputService.GetRMBText()),
        showTime = this.GetShowTime(),
        clickCallback = alert => this.OnAlertClicked(alert)
      };
    }

    private void OnAlertClicked(MonitorAlert alert)
    {
      // Focuses one construction site picked at random from the current constructions.
      Building building = ArrayShuffler.RandomElement<Building>(Serviceable.BuildingsService.Constructions.Values.ToArray<Building>(), null);
      Serviceable.GameInputService.Focus(building, true);
    }

    private bool IsShowing() => this.current != null;
  }
}
