/*
 * Raises one alert for each configured building type when too few of that building exist, but only
 * for players who have won fewer games than that config's limit. A type whose count drops to
 * minToAlert or below is queued with the current GameTime. Its alert appears once it has stayed
 * queued longer than showDelay. The queue entry and the alert are both removed once the count
 * reaches minToResolve. The current and queue dictionaries are keyed by config.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings;
using Rendania.Model.Configs;

namespace Rendania.Services.Monitors {
	public class BuildingsAmountMonitor : GameMonitor {

		readonly Dictionary<BuildingAmountMonitorConfig, MonitorAlert> current
			= new Dictionary<BuildingAmountMonitorConfig, MonitorAlert>();

		readonly Dictionary<BuildingAmountMonitorConfig, float> queue
			= new Dictionary<BuildingAmountMonitorConfig, float>();

		protected override void OnInit() { }

		protected override void OnSlowUpdate() {
			foreach (var cfg in Config.buildingsToMonitorForAmount) {
				if (ShouldConsider(cfg)) UpdateGood(cfg);
			}
		}

		protected override bool IsEnabled() => true;

		/// <summary>
		/// Example with minToAlert 0, minToResolve 1 and showDelay 30: having no such building at
		/// GameTime 100 queues the type. The alert shows on the first tick after 130. Building one
		/// removes both the queue entry and the alert on the next tick, because the dequeue check
		/// and the hide check test the same threshold.
		/// </summary>
		void UpdateGood(BuildingAmountMonitorConfig config) {
			CheckForDequeue(config);
			CheckForQueue(config);
			CheckForHiding(config);
			CheckForShowing(config);
		}

		void CheckForDequeue(BuildingAmountMonitorConfig config) {
			if (!IsQueued(config)) return;

			if (GetAmount(config) >= config.minToResolve) queue.Remove(config);
		}

		void CheckForQueue(BuildingAmountMonitorConfig config) {
			if (IsShowing(config) || IsQueued(config)) return;

			if (GetAmount(config) <= config.minToAlert) queue.Add(config, GameTime);
		}

		void CheckForHiding(BuildingAmountMonitorConfig config) {
			if (!IsShowing(config)) return;

			if (GetAmount(config) >= config.minToResolve) HideAlert(config);
		}

		void CheckForShowing(BuildingAmountMonitorConfig config) {
			if (IsShowing(config)) return;
			if (!IsQueued(config)) return;

			if (ShouldShow(config))
				ShowAlert(config, CreateAlert(config));
		}

		void ShowAlert(BuildingAmountMonitorConfig config, MonitorAlert alert) {
			current.Add(config, alert);

			AddAlert(alert);
		}

		void HideAlert(BuildingAmountMonitorConfig config) {
			RemoveAlert(current[config]);
			current.Remove(config);
		}

		MonitorAlert CreateAlert(BuildingAmountMonitorConfig config) =>
			new MonitorAlert {
				severity = config.severity,
				icon = config.icon,
				text = config.alert.Text,
				description = config.description.Text,
				showTime = GetShowTime(),
				clickCallback = OnAlertClicked,
			};

		void OnAlertClicked(MonitorAlert alert) {
			OpenBuildingsPanel(current.First(a => a.Value == alert).Key);
		}

		void OpenBuildingsPanel(BuildingAmountMonitorConfig key) {
			GameBlackboardService.BuildingsCategoryRequested.OnNext(key.categoryToOpen);
		}

		int GetAmount(BuildingAmountMonitorConfig config) {
			return BuildingsService.Buildings.Values.Count(b => b.BuildingModel == config.building);
		}

		bool IsShowing(BuildingAmountMonitorConfig config) => current.ContainsKey(config);

		bool ShouldConsider(BuildingAmountMonitorConfig config) =>
			MetaStateService.Stats.gamesWon < config.activeUntilWinGames;

		bool IsQueued(BuildingAmountMonitorConfig config) => queue.ContainsKey(config);

		/// <summary>
		/// The comparison is strict, so exactly showDelay seconds in the queue is not yet enough.
		/// </summary>
		bool ShouldShow(BuildingAmountMonitorConfig config) => GameTime - queue[config] > config.showDelay;
	}
}
