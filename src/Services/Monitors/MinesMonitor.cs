/*
 * Raises one alert per mine that has run out of ore. Each mine is tracked in two maps keyed by the
 * Mine: a queue holding the game time the mine was first seen out of ore, and the alerts currently
 * shown. Every slow update walks all mines and runs the dequeue, queue, hide and show checks in
 * that order, so an alert appears only after a mine has stayed queued longer than the configured
 * delay. A subscription to finished-building removal drops the alert of a removed mine, and
 * showing depends on the no-deposits client preference.
 */
using Rendania.Buildings;
using Rendania.MapObjects;
using Rendania.Services;
using System.Collections.Generic;
using System.Linq;
using UniRx;

#nullable disable
namespace Rendania.Services.Monitors
{
  public class MinesMonitor : GameMonitor
  {
    private readonly Dictionary<Mine, MonitorAlert> current = new Dictionary<Mine, MonitorAlert>();
    /// <summary>
    /// A mine stays queued while its alert is shown and leaves only when ore is available to it
    /// again.
    /// </summary>
    private readonly Dictionary<Mine, float> queue = new Dictionary<Mine, float>();

    protected override bool IsEnabled()
    {
      return Serviceable.ClientPrefsService.AlertsNoDeposits.Value;
    }

    protected override void OnInit()
    {
      Serviceable.GameBlackboardService.FinishedBuildingRemoved.Where(building => building is Mine).Subscribe<Building>(new System.Action<Building>(this.MineRemoved)).AddTo(this.disposables);
    }

    private void MineRemoved(Building building)
    {
      Mine mine = building as Mine;
      // HideAlert indexes current directly, so the IsShowing guard is required.
      if (!this.IsShowing(mine))
        return;
      this.HideAlert(mine);
    }

    protected override void OnSlowUpdate()
    {
      foreach (Mine mine in Serviceable.BuildingsService.Mines.Values)
        this.UpdateHut(mine);
    }

    private void UpdateHut(Mine mine)
    {
      // Because hiding runs before showing, a shown mine that regained ore is dequeued and hidden
      // in the same pass, and the show check then finds it no longer queued.
      this.CheckForDequeue(mine);
      this.CheckForQueue(mine);
      this.CheckForHiding(mine);
      this.CheckForShowing(mine);
    }

    private void CheckForDequeue(Mine mine)
    {
      if (!this.IsQueued(mine) || this.HasNoOres(mine))
        return;
      this.queue.Remove(mine);
    }

    private void CheckForQueue(Mine mine)
    {
      if (this.IsShowing(mine) || this.IsQueued(mine) || !this.HasNoOres(mine))
        return;
      this.queue.Add(mine, Serviceable.GameTime);
    }

    private void CheckForHiding(Mine mine)
    {
      // && binds tighter than ||, so the alert is hidden when the preference is off or the mine
      // has ore again.
      if (!this.IsShowing(mine) || this.IsEnabled() && this.HasNoOres(mine))
        return;
      this.HideAlert(mine);
    }

    private void CheckForShowing(Mine mine)
    {
      if (this.IsShowing(mine) || !this.IsQueued(mine) || !this.IsEnabled() || !this.ShouldShow(mine))
        return;
      this.ShowAlert(mine, this.CreateAlert(mine));
    }

    private void ShowAlert(Mine config, MonitorAlert mine)
    {
      this.current.Add(config, mine);
      this.AddAlert(mine);
    }

    private void HideAlert(Mine mine)
    {
      this.RemoveAlert(this.current[mine]);
      this.current.Remove(mine);
    }

    private MonitorAlert CreateAlert(Mine mine)
    {
      return new MonitorAlert()
      {
        severity = this.Config.noOreSeverity,
        icon = this.Config.noOreIcon,
        text = this.GetText(this.GetAlertKey(mine), mine.BuildingModel.displayName),
        description = this.Config.noOreDescription.Text,
        showTime = this.GetShowTime(),
        clickCallback = alert => this.OnAlertClicked(alert)
      };
    }

    private string GetAlertKey(Mine mine)
    {
      return Serviceable.MetaPerksService.AreMineUpgradesUnlocked() && !mine.IsMaxLevelReached() ? this.Config.noOreCanUpgradeAlert.key : this.Config.noOreAlert.key;
    }

    private void OnAlertClicked(MonitorAlert alert)
    {
      this.Focus(this.current.First<KeyValuePair<Mine, MonitorAlert>>(a => a.Value == alert).Key);
    }

    private void Focus(Mine mine)
    {
      Serviceable.GameInputService.Focus(mine, true);
    }

    private bool IsShowing(Mine mine) => this.current.ContainsKey(mine);

    private bool HasNoOres(Mine mine)
    {
      // Enumerable.All is true for an empty sequence, so an idle mine with workers and no ore
      // under it also counts as out of ore.
      return mine.IsIdle && mine.CountWorkers() > 0 && mine.GetOreUnderMine().All<Ore>(o => o.GetAvailableChargesFor(mine) <= 0);
    }

    private bool IsQueued(Mine mine) => this.queue.ContainsKey(mine);

    private bool ShouldShow(Mine mine)
    {
      // Example: a mine queued at 100 with noOreDelay 30 shows its alert once the game time passes
      // 130, since 131 - 100 = 31 > 30.
      return Serviceable.GameTime - this.queue[mine] > this.Config.noOreDelay;
    }
  }
}
