/*
 * Raises one alert for each camp that is idle while staffed, once it has stayed that way longer
 * than the configured delay; clicking the alert focuses the camp. Each slow tick passes every
 * current camp through dequeue, queue, hide and show, in that order. It uses the queue dictionary
 * of start times and the current dictionary of shown alerts. Removing a finished camp hides its
 * alert at once through the blackboard subscription.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings;
using UniRx;

namespace Rendania.Services.Monitors {
	public class CampsMonitor : GameMonitor {

		readonly Dictionary<Camp, MonitorAlert> current = new Dictionary<Camp, MonitorAlert>();
		readonly Dictionary<Camp, float> queue = new Dictionary<Camp, float>();

		protected override bool IsEnabled() => ClientPrefsService.AlertsNoNaturalResources.Value;

		protected override void OnInit() {
			GameBlackboardService.FinishedBuildingRemoved
				.Where(building => building is Camp)
				.Subscribe(CampRemoved)
				.AddTo(disposables);
		}

		void CampRemoved(Building building) {
			var camp = building as Camp;
			if (IsShowing(camp)) HideAlert(camp);
		}

		protected override void OnSlowUpdate() {
			foreach (var camp in BuildingsService.Camps.Values) {
				UpdateHut(camp);
			}
		}

		void UpdateHut(Camp camp) {
			CheckForDequeue(camp);
			CheckForQueue(camp);
			CheckForHiding(camp);
			CheckForShowing(camp);
		}

		void CheckForDequeue(Camp camp) {
			if (!IsQueued(camp)) return;

			if (!HasNoResources(camp)) queue.Remove(camp);
		}

		void CheckForQueue(Camp camp) {
			if (IsShowing(camp) || IsQueued(camp)) return;

			// Queuing ignores the alert preference. A camp that stayed idle while alerts were off
			// can therefore show on the first tick after they are turned back on.
			if (HasNoResources(camp)) queue.Add(camp, GameTime);
		}

		void CheckForHiding(Camp camp) {
			if (!IsShowing(camp)) return;

			if (!IsEnabled() || !HasNoResources(camp)) HideAlert(camp);
		}

		void CheckForShowing(Camp camp) {
			if (IsShowing(camp)) return;
			if (!IsQueued(camp)) return;

			if (!IsEnabled()) return;

			if (ShouldShow(camp))
				ShowAlert(camp, CreateAlert(camp));
		}

		/// <summary>
		/// Here config is the camp key and camp is the alert.
		/// </summary>
		void ShowAlert(Camp config, MonitorAlert camp) {
			current.Add(config, camp);

			AddAlert(camp);
		}

		void HideAlert(Camp camp) {
			RemoveAlert(current[camp]);
			current.Remove(camp);
		}

		MonitorAlert CreateAlert(Camp camp) =>
			new MonitorAlert {
				severity = Config.noNearbyNaturalResourcesSeverity,
				icon = Config.noNearbyNaturalResourcesIcon,
				text = GetText(Config.noNearbyNaturalResourcesAlert.key, camp.BuildingModel.displayName),
				description = Config.noNearbyNaturalResourcesDescription.Text,
				showTime = GetShowTime(),
				clickCallback = OnAlertClicked,
			};

		void OnAlertClicked(MonitorAlert alert) {
			Focus(current.First(a => a.Value == alert).Key);
		}

		void Focus(Camp camp) {
			GameInputService.Focus(camp);
		}

		bool IsShowing(Camp camp) => current.ContainsKey(camp);

		/// <summary>
		/// An idle camp with no workers is not counted.
		/// </summary>
		bool HasNoResources(Camp camp) => camp.IsIdle && camp.CountWorkers() > 0;

		bool IsQueued(Camp camp) => queue.ContainsKey(camp);

		bool ShouldShow(Camp camp) => GameTime - queue[camp] > Config.noNearbyNaturalResourcesDelay;
	}
}
