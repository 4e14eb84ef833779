/*
 * Base for the monitors. It waits for game loading and decides once whether the monitor runs at
 * all. It then calls OnSlowUpdate on a one-second interval and lets subclasses add alerts to, and
 * remove them from, the list passed into Init. Alerts are kept sorted by descending severity, and
 * every change force-notifies the reactive property.
 */
using System.Collections.Generic;
using Rendania.Model.Configs;
using UniRx;

namespace Rendania.Services.Monitors {
	public abstract class GameMonitor : Serviceable {
		protected const float UpdateInterval = 1f;

		protected MonitorsConfig Config => Settings.monitorsConfig;

		ReactiveProperty<List<MonitorAlert>> alerts;
		protected CompositeDisposable disposables;

		float lastUpdate;

		public void Init(ReactiveProperty<List<MonitorAlert>> alerts, CompositeDisposable disposables) {
			this.alerts = alerts;
			this.disposables = disposables;

			GameServices.AddLoadingCallback(Init);
		}

		void Init() {
			// ShouldBeActive is read only here. If it returns false, neither OnInit nor the
			// interval subscription is set up.
			if (!ShouldBeActive()) return;

			OnInit();
			PrepareSlowUpdate();
		}

		protected abstract void OnInit();

		void PrepareSlowUpdate() {
			lastUpdate = GameTime;

			RXService.Interval(UpdateInterval)
				.DelayFrame(5)
				.Subscribe(_ => Update())
				.AddTo(disposables);
		}

		void Update() {
			OnSlowUpdate();
			// Setting lastUpdate after OnSlowUpdate lets GetSlowDeltaTime report, during the
			// subclass update, the GameTime since the previous tick.
			lastUpdate = GameTime;
		}

		protected abstract void OnSlowUpdate();
		protected abstract bool IsEnabled();

		protected void AddAlert(MonitorAlert alert) {
			alerts.Value.Insert(0, alert);
			SortAlerts();
			NotifyObservers();
			PlaySound(alert.severity);
		}

		protected void RemoveAlert(MonitorAlert alert) {
			alerts.Value.Remove(alert);
			SortAlerts();
			NotifyObservers();
		}

		void SortAlerts() {
			alerts.Value.Sort(SortBySeverity);
		}

		int SortBySeverity(MonitorAlert x, MonitorAlert y) => y.severity.CompareTo(x.severity);

		void NotifyObservers() {
			// The list is changed in place, so the same instance is set again with a forced
			// notification so that observers see the change.
			alerts.SetValueAndForceNotify(alerts.Value);
		}

		protected virtual bool ShouldBeActive() => true;

		protected int GetWonGamesAmount() => MetaStateService.Stats.gamesWon;

		protected void RequestIndicator(MonitorIndicatorLocation location) {
			GameBlackboardService.OnMonitorIndicatorRequested.OnNext(location);
		}

		protected float GetSlowDeltaTime() => GameTime - lastUpdate;

		protected bool ShouldBeActiveForFlags(bool firstTutorial, bool secondTutorial) {
			if (firstTutorial && TutorialService.IsFirstTutorial(Biome)) return true;
			if (secondTutorial && TutorialService.IsSecondTutorial(Biome)) return true;

			return false;
		}

		void PlaySound(AlertSeverity severity) {
			SoundsManager.PlaySoundEffect(Sounds.GetSoundForAlert(severity));
		}

		protected float GetShowTime() => StateService.Engine.unscaledTime;
	}
}
