/*
 * Each slow tick checks whether fewer than the configured number of orders are completed while a
 * tree beside a dangerous glade is marked. It keeps one alert up for as long as both hold, with no
 * delay before showing. It runs only in flagged tutorials or below the configured win count.
 * Clicking the alert points the player at the mark-trees button.
 */
using System.Linq;
using Rendania.Model;
using Rendania.Model.State;
using UnityEngine;

namespace Rendania.Services.Monitors {
	/// <summary>
	/// Alerts when trees next to a Dangerous or Forbidden glade are marked for cutting before
	/// enough orders are completed.
	/// </summary>
	public class DangerousGladeTooSoonMonitorMonitor : GameMonitor {

		MonitorAlert current;

		protected override void OnInit() { }

		protected override bool IsEnabled() => true;

		protected override bool ShouldBeActive() =>
			ShouldBeActiveForFlags(
				Config.dangerousGladeTooSoonForceForFirstTut,
				Config.dangerousGladeTooSoonForceForSecondTut
				) ||
			GetWonGamesAmount() < Config.dangerousGladeTooSoonActiveUntilWinGames;

		protected override void OnSlowUpdate() {
			CheckForHiding();
			CheckForShowing();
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
		/// Hiding is the exact negation of showing. The alert goes on the first tick after orders
		/// reach the minimum or no such tree is marked any more.
		/// </summary>
		bool ShouldHide() => !IsEnabled() || !ShouldShow();

		bool ShouldShow() {
			if (!IsEnabled()) return false;

			return !EnoughOrdersCompleted() && AnyDangerousTreeMarked();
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
				severity = Config.dangerousGladeTooSoonSeverity,
				icon = Config.dangerousGladeTooSoonIcon,
				text = Config.dangerousGladeTooSoonAlert.Text,
				description = Config.dangerousGladeTooSoonDescription.Text,
				showTime = GetShowTime(),
				clickCallback = OnAlertClicked,
			};

		void OnAlertClicked(MonitorAlert alert) {
			RequestIndicator(MonitorIndicatorLocation.MarkTreesButton);
		}

		bool IsShowing() => current != null;

		bool EnoughOrdersCompleted() =>
			OrdersService.CountCompletedOrders() >= Config.dangerousGladeTooSoonMinOrdersToHide;

		bool AnyDangerousTreeMarked() {
			// Only the first glade at Dangerous level or higher is examined; later dangerous
			// glades are not checked.
			var glade = GladesService.Glades
				.FirstOrDefault(g => g.dangerLevel >= Buildings.DangerLevel.Dangerous);

			return glade != null && glade.fields.Any(AnyNeighbourTreeMarked);
		}

		bool AnyNeighbourTreeMarked(Vector2Int field) {
			foreach (var dir in Rendania.Constants.Directions) {
				if (HasMarkedTree(field + dir)) return true;
			}

			return false;
		}

		/// <summary>
		/// Existence is checked first, so GetNaturalResource is only called on fields that have a
		/// resource.
		/// </summary>
		bool HasMarkedTree(Vector2Int field) =>
			ResourcesService.HasNaturalResource(field)
			&& ResourcesService.GetNaturalResource(field).IsMarked();
	}
}
