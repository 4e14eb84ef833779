/*
 * Keeps one alert for timed orders and runs in every game. The time during which a timed order is
 * ready builds up over slow ticks and resets to zero when none is ready. The alert shows once that
 * time reaches completedTimedOrdersShowDelay.
 */
namespace Rendania.Services.Monitors {
	public class CompletedTimedOrdersMonitor : GameMonitor {

		MonitorAlert current;

		float timeWithcompletedOrders;

		protected override void OnInit() { }

		protected override bool IsEnabled() => ClientPrefsService.AlertsCompletedTimedOrders.Value;

		protected override bool ShouldBeActive() => true;

		protected override void OnSlowUpdate() {
			UpdateTime();
			CheckForHiding();
			CheckForShowing();
		}

		void UpdateTime() {
			timeWithcompletedOrders = OrdersService.IsAnyTimedOrderReadyToComplete()
				? timeWithcompletedOrders + GetSlowDeltaTime()
				: 0f;
		}

		void CheckForHiding() {
			if (!IsShowing()) return;

			if (ShouldHide()) HideAlert();
		}

		void CheckForShowing() {
			if (IsShowing()) return;

			if (ShouldShow()) ShowAlert(CreateAlert());
		}

		/// <summary>
		/// Hiding does not reset the accumulated time. If the preference is turned off and back on
		/// while a timed order stays ready, the alert returns on the next tick.
		/// </summary>
		bool ShouldHide() => !IsEnabled() || !OrdersService.IsAnyTimedOrderReadyToComplete();

		bool ShouldShow() {
			if (!IsEnabled()) return false;

			return timeWithcompletedOrders >= Config.completedTimedOrdersShowDelay
				&& OrdersService.IsAnyTimedOrderReadyToComplete();
		}

		void ShowAlert(MonitorAlert alert) {
			current = alert;
			AddAlert(alert);
		}

		void HideAlert() {
			RemoveAlert(current);
			current = null;
		}

		MonitorAlert CreateAlert() =>
			new MonitorAlert {
				severity = Config.completedTimedOrdersSeverity,
				icon = Config.completedTimedOrdersIcon,
				text = Config.completedTimedOrdersAlert.Text,
				description = Config.completedTimedOrdersDescription.Text,
				canBeDismissed = true,
				showTime = GetShowTime(),
				clickCallback = OnAlertClicked,
			};

		void OnAlertClicked(MonitorAlert alert) {
			// In a tutorial the click only requests the orders-button indicator.
			if (TutorialService.IsAnyTutorial(Biome)) {
				RequestIndicator(MonitorIndicatorLocation.OrdersButton);
				return;
			}

			GameBlackboardService.OrdersPopupRequested.OnNext(true);
		}

		bool IsShowing() => current != null;
	}
}
