/*
 * Raises alerts for relics the player has not yet seen, if the client preference for this alert is
 * on. When the config's dangerous-only switch is set, relics that are not dangerous are ignored.
 * Alert text inserts the relic building's display name, and the other alert fields come from
 * config.
 */
using Rendania.Buildings;

namespace Rendania.Services.Monitors {
	public class UnseenRelicsMonitor : RelicsMonitor {
		protected override bool IsEnabled() {
			return Serviceable.ClientPrefsService.AlertsUnseenRelics.Value;
		}

		protected override MonitorAlert CreateAlert(Relic relic) {
			return new() {
				severity = Config.unseenRelicsSeverity,
				icon = Config.unseenRelicsIcon,
				text = GetText(Config.unseenRelicsAlert.key, relic.BuildingModel.displayName),
				description = Config.unseenRelicsDescription.Text,
				showTime = GetShowTime(),
				clickCallback = OnAlertClicked
			};
		}

		protected override bool ShouldBeConsidered(Relic relic) {
			// With the dangerous-only switch off, the seen flag alone decides.
			if ((Config.unseenRelicsAlertDangerousOnly && !relic.model.IsDangerous)) {
				return false;
			}

			return !relic.state.seen;
		}
	}
}
