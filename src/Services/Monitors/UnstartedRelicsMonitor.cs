/*
 * Raises alerts for relics that have workers assigned but whose investigation has not begun, if
 * the client preference for this alert is on. Icon, severity and description come from config, and
 * the text names the relic's building.
 */
using Rendania.Buildings;

namespace Rendania.Services.Monitors {
	public class UnstartedRelicsMonitor : RelicsMonitor {
		protected override bool IsEnabled() {
			return Serviceable.ClientPrefsService.AlertsUnstartedRelics.Value;
		}

		protected override MonitorAlert CreateAlert(Relic relic) {
			return new() {
				icon = Config.unstartedRelicsIcon,
				severity = Config.unstartedRelicsSeverity,
				text = GetText(Config.unstartedRelicsAlert.key, relic.BuildingModel.displayName),
				description = Config.unstartedRelicsDescription.Text,
				showTime = GetShowTime(),
				clickCallback = OnAlertClicked
			};
		}

		protected override bool ShouldBeConsidered(Relic relic) {
			// A relic with zero workers is never considered, e.g. 0 workers gives false even when
			// no investigation has started.
			return relic.CountWorkers() > 0 && !relic.IsInvestigationStarted();
		}
	}
}
