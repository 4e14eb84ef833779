/*
 * Shows one alert once any order has been ready to complete for at least the configured delay. It
 * runs only in tutorials whose flag is set, or while the player has won fewer games than the
 * configured limit. The time accumulates in timeWithcompletedOrders and resets to zero whenever no
 * order is ready.
 */
namespace Rendania.Services.Monitors {
	public class CompletedOrdersMonitor : GameMonitor {

		MonitorAlert current;

		float timeWithcompletedOrders;

		protected override void OnInit() { }

		protected override bool IsEnabled() => ClientPrefsService.AlertsCompletedOrders.Value;

		protected override bool ShouldBeActive() =>
			ShouldBeActiveForFlags(
				Config.completedOrdersForceForFirstTut,
				Config.completedOrdersForceForSecondTut
			) ||
			GetWonGamesAmount() < Config.completedOrdersActiveUntilWinGames;

		protected override void OnSlowUpdate() {
			// The time is updated before the checks so that this tick's elapsed time counts toward
			// the delay. With a delay of 5 and one-second ticks, the alert appears about five
			// seconds after an order became ready.
			UpdateTime();
			CheckForHiding();
			CheckForShowing();
		}

		void UpdateTime() {
			timeWithcompletedOrders = OrdersService.IsAnyOrderReadyToComplete()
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

		bool ShouldHide() => !IsEnabled() || !OrdersService.IsAnyOrderReadyToComplete();

		bool ShouldShow() {
			if (!IsEnabled()) return false;

			return timeWithcompletedOrders >= Config.completedOrdersShowDelay
				&& OrdersService.IsAnyOrderReadyToComplete();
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
				severity = Config.completedOrdersSeverity,
				icon = Config.completedOrdersIcon,
				text = Config.completedOrdersAlert.Text,
				description = Config.completedOrdersDescription.Text,
				canBeDismissed = true,
				showTime = GetShowTime(),
				clickCallback = OnAlertClicked,
			};

		void OnAlertClicked(MonitorAlert alert) {
			// During a tutorial the click only points at the orders button and does not open the
			// orders popup.
			if (TutorialService.IsAnyTutorial(Biome)) {
				RequestIndicator(MonitorIndicatorLocation.OrdersButton);
				return;
			}

			GameBlackboardService.OrdersPopupRequested.OnNext(true);
		}

		bool IsShowing() => current != null;
	}
}
