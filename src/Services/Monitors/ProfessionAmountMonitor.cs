/*
 * Watches a configured list of professions and alerts when too few villagers hold one while enough
 * of its associated building exists. State is kept per config in two maps: a queue holding the
 * game time the shortage began, and the alerts shown. Each slow update runs the dequeue, queue,
 * hide and show checks, in that order, for every config that ShouldConsider accepts. An alert
 * appears only after the shortage outlasts the config's showDelay, and separate alert and resolve
 * thresholds keep it from flickering.
 */
using Rendania.Buildings;
using Rendania.Model.Configs;
using Rendania.Services;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

#nullable disable
namespace Rendania.Services.Monitors
{
  public class ProfessionAmountMonitor : GameMonitor
  {
    private readonly Dictionary<ProfessionAmountMonitorConfig, MonitorAlert> current = new Dictionary<ProfessionAmountMonitorConfig, MonitorAlert>();
    /// <summary>
    /// A config stays queued while its alert is shown and leaves only when ShouldDequeue holds.
    /// </summary>
    private readonly Dictionary<ProfessionAmountMonitorConfig, float> queue = new Dictionary<ProfessionAmountMonitorConfig, float>();

    protected override void OnInit()
    {
    }

    protected override bool IsEnabled() => true;

    protected override void OnSlowUpdate()
    {
      foreach (ProfessionAmountMonitorConfig amountMonitorConfig in this.Config.professionToMonitorForAmount)
      {
        // Configs rejected here are not updated, so any alert or queue entry they already hold is
        // left as it is.
        if (this.ShouldConsider(amountMonitorConfig))
          this.UpdateGood(amountMonitorConfig);
      }
    }

    private void UpdateGood(ProfessionAmountMonitorConfig config)
    {
      this.CheckForDequeue(config);
      this.CheckForQueue(config);
      this.CheckForHiding(config);
      this.CheckForShowing(config);
    }

    private void CheckForDequeue(ProfessionAmountMonitorConfig config)
    {
      if (!this.IsQueued(config) || !this.ShouldDequeue(config))
        return;
      this.queue.Remove(config);
    }

    private void CheckForQueue(ProfessionAmountMonitorConfig config)
    {
      if (this.IsShowing(config) || this.IsQueued(config) || !this.ShouldQueue(config))
        return;
      this.queue.Add(config, Serviceable.GameTime);
    }

    private void CheckForHiding(ProfessionAmountMonitorConfig config)
    {
      if (!this.IsShowing(config) || !this.ShouldHide(config))
        return;
      this.HideAlert(config);
    }

    private void CheckForShowing(ProfessionAmountMonitorConfig config)
    {
      if (this.IsShowing(config) || !this.IsQueued(config) || !this.ShouldShow(config))
        return;
      this.ShowAlert(config, this.CreateAlert(config));
    }

    private void ShowAlert(ProfessionAmountMonitorConfig config, MonitorAlert alert)
    {
      this.current.Add(config, alert);
      this.AddAlert(alert);
    }

    private void HideAlert(ProfessionAmountMonitorConfig config)
    {
      this.RemoveAlert(this.current[config]);
      this.current.Remove(config);
    }

    private MonitorAlert CreateAlert(ProfessionAmountMonitorConfig config)
    {
      return new MonitorAlert()
      {
        severity = config.severity,
        icon = config.icon,
        text = config.alert.Text,
        description = config.description.Text,
        showTime = this.GetShowTime(),
        clickCallback = alert => this.OnAlertClicked(alert)
      };
    }

    private void OnAlertClicked(MonitorAlert alert)
    {
      this.OpenBuildingPanel(this.current.First<KeyValuePair<ProfessionAmountMonitorConfig, MonitorAlert>>(a => a.Value == alert).Key);
    }

    private void OpenBuildingPanel(ProfessionAmountMonitorConfig config)
    {
      // Picks the first building whose model matches the config's associated building, and does
      // nothing if none exists.
      Building building = Serviceable.BuildingsService.Buildings.Values.FirstOrDefault<Building>(b => b.BuildingModel == config.associatedBuilding);
      if (!(building != null))
        return;
      Serviceable.GameInputService.Pick(building);
    }

    private int GetAmount(ProfessionAmountMonitorConfig config)
    {
      return Serviceable.VillagersService.GetProfessionCount(config.profession.Name);
    }

    private bool IsShowing(ProfessionAmountMonitorConfig config) => this.current.ContainsKey(config);

    private bool ShouldConsider(ProfessionAmountMonitorConfig config)
    {
      // Reads gamesWon from the meta stats directly; with activeUntilWinGames 2, players with 0 or
      // 1 wins are covered, as is any tutorial the force flags apply to.
      return this.ShouldBeActiveForFlags(config.forceForFirstTut, config.forceForSecondTut) || (float) Serviceable.MetaStateService.Stats.gamesWon < config.activeUntilWinGames;
    }

    private bool IsQueued(ProfessionAmountMonitorConfig config)
    {
      return this.queue.ContainsKey(config);
    }

    private bool HasEnoughAssociatedBuilding(ProfessionAmountMonitorConfig config)
    {
      return Serviceable.BuildingsService.GetBuildingAmount(config.associatedBuilding, false) >= config.minBuildings;
    }

    private bool ShouldDequeue(ProfessionAmountMonitorConfig config)
    {
      // Dequeue and hide share this rule, so a resolved shortage clears both the queue entry and
      // the alert in the same pass.
      return !this.HasEnoughAssociatedBuilding(config) || this.GetAmount(config) >= config.minToResolve;
    }

    private bool ShouldQueue(ProfessionAmountMonitorConfig config)
    {
      // Example: with minToAlert 1 and minToResolve 3, one worker queues the config, two keep it
      // queued and its alert shown, and three clear both.
      return this.HasEnoughAssociatedBuilding(config) && this.GetAmount(config) <= config.minToAlert;
    }

    private bool ShouldHide(ProfessionAmountMonitorConfig config)
    {
      return !this.HasEnoughAssociatedBuilding(config) || this.GetAmount(config) >= config.minToResolve;
    }

    private bool ShouldShow(ProfessionAmountMonitorConfig config)
    {
      // Example: a config queued at 40 with showDelay 15 shows its alert once the game time passes
      // 55.
      return (double) Serviceable.GameTime - (double) this.queue[config] > config.showDelay;
    }
  }
}
