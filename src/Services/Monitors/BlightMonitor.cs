/*
 * Keeps at most one alert up while the blight service predicts corruption and the blight alert
 * preference is on. Each slow tick first hides the alert if the prediction or the preference has
 * gone, then shows a new one only if none is up. Because of this order, a hide and a show never
 * happen in the same tick.
 */
using System.Linq;
using Rendania.Buildings;
using Rendania.Model.Configs;

namespace Rendania.Services.Monitors {
	public class BlightMonitor : GameMonitor {

		MonitorAlert current;

		protected override bool IsEnabled() => ClientPrefsService.AlertsBlight.Value;

		protected override void OnInit() { }

		protected override void OnSlowUpdate() {
			CheckForHiding();
			CheckForShowing();
		}

		void CheckForHiding() {
			if (!IsShowing()) return;

			if (!IsEnabled() || !IsBlightHigh()) HideAlert();
		}

		void CheckForShowing() {
			if (IsShowing()) return;

			if (!IsEnabled()) return;
			if (IsBlightHigh()) ShowAlert(CreateAlert());
		}

		bool IsBlightHigh() {
			return BlightService.IsCorruptionPredicted();
		}

		void ShowAlert(MonitorAlert alert) {
			current = alert;
			AddAlert(alert);
		}

		void HideAlert() {
			RemoveAlert(current);
			current = null;
		}

		/// <summary>
		/// The cyst count and corruption rate are read only once, here, so the description keeps
		/// the values from the moment the alert appeared.
		/// </summary>
		MonitorAlert CreateAlert() =>
			new MonitorAlert {
				severity = Config.blightSeverity,
				icon = Config.blightIcon,
				text = GetText(Config.blightAlert.key),
				description = GetText(Config.blightDescription.key,
					BlightService.GetGlobalActiveCysts(), BlightService.GetGlobalCorruptionPerMin()),
				clickCallback = OnAlertClicked,
				showTime = GetShowTime(),
				canBeDismissed = true,
			};

		void OnAlertClicked(MonitorAlert alert) {
			Focus(BuildingsService.Hearths.Values.First());
		}

		void Focus(Building hearth) {
			GameInputService.Focus(hearth);
		}

		bool IsShowing() => current != null;
	}
}
