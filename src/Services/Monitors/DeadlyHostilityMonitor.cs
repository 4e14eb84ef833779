/*
 * Warns players below a configured win count when every condition in IsDeadlyHostility has held
 * for at least a configured delay. That duration builds up over slow ticks and resets to zero on
 * any tick where a condition fails. The alert hides as soon as one condition fails. Clicking the
 * alert focuses the camp with the most workers.
 */
using System.Linq;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.State;

namespace Rendania.Services.Monitors {
	public class DeadlyHostilityMonitor : GameMonitor {

		MonitorAlert current;

		float timeWithDeadlyHostility;

		protected override void OnInit() { }

		protected override bool IsEnabled() => ClientPrefsService.AlertsDeadlyHostility.Value;

		protected override bool ShouldBeActive() =>
			GetWonGamesAmount() < Config.deadlyHostilityActiveUntilWinGames;

		protected override void OnSlowUpdate() {
			UpdateTime();
			CheckForHiding();
			CheckForShowing();
		}

		void UpdateTime() {
			timeWithDeadlyHostility = IsDeadlyHostility()
				? timeWithDeadlyHostility + GetSlowDeltaTime()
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

		bool ShouldHide() => !IsEnabled() || !IsDeadlyHostility();

		bool ShouldShow() {
			if (!IsEnabled()) return false;

			return timeWithDeadlyHostility >= Config.deadlyHostilityShowDelay
				&& IsDeadlyHostility();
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
				severity = Config.deadlyHostilitySeverity,
				icon = Config.deadlyHostilityIcon,
				text = Config.deadlyHostilityAlert.Text,
				description = Config.deadlyHostilityDescription.Text,
				canBeDismissed = true,
				showTime = GetShowTime(),
				clickCallback = OnAlertClicked,
			};

		bool IsShowing() => current != null;

		void OnAlertClicked(MonitorAlert alert) {
			var firstCamp = FindBestWoodcutters();

			if (firstCamp != null)
				Focus(firstCamp);
		}

		void Focus(Building building) {
			GameInputService.Focus(building);
		}

		/// <summary>
		/// OrderByDescending is stable, so camps with equal worker counts keep their enumeration
		/// order. With no camps this returns null, and the click then does nothing.
		/// </summary>
		Building FindBestWoodcutters() {
			return BuildingsService.Camps.Values
				.OrderByDescending(w => w.CountWorkers())
				.FirstOrDefault();
		}

		/// <summary>
		/// All four conditions must hold: storm season, a hostility level above zero, some race
		/// with a negative target resolve, and the biome having woodcutters as a hostility source
		/// whose points exceed the service's current Points value.
		/// </summary>
		bool IsDeadlyHostility() {
			if (!IsStorm()) return false;
			if (!HasAnyHostility()) return false;
			if (!AnyRaceResolveIsNegative()) return false;
			if (!WouldRemovingWoodcuttersLowerHostility()) return false;

			return true;
		}

		bool IsStorm() => CalendarService.Season == Season.Storm;

		bool HasAnyHostility() => HostilityService.Level.Value > 0;

		bool AnyRaceResolveIsNegative() => RacesService.Races.Any(r => ResolveService.GetTargetResolveFor(r.Name) < 0);

		bool WouldRemovingWoodcuttersLowerHostility() {
			if (!Biome.hostility.HasSource(HostilitySource.Woodcutter)) return false;

			return HostilityService.GetPointsFor(HostilitySource.Woodcutter) > HostilityService.Points.Value;
		}
	}
}
