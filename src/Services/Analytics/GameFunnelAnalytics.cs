/*
 * Turns tutorial phase changes, game results, new-game starts and tutorial order completions into
 * first-time-user funnel events. Init subscribes to these four streams and keeps the subscriptions
 * in the inherited disposables, so Dispose stops all reporting. Which event fires is decided by
 * the tutorial phase, the current biome, or the finished-game count read when the signal arrives.
 */
using Rendania.Model.Orders;
using Rendania.Tutorial.Model;
using UniRx;

namespace Rendania.Services.Analytics {
	public class GameFunnelAnalytics : InitiableAnalytics {
		public GameFunnelAnalytics(IAnalyticsSender sender) : base(sender) {
		}

		private FunnelAnalytics Funnel => AnalyticsService.Funnel;

		public override void Init() {
			base.Init();

			PrepareForEvents();
		}

		private void PrepareForEvents() {
			TutorialService.PersistentPhase.Subscribe(OnTutorialPhase).AddTo(disposables);
			ReputationService.OnGameResult.Subscribe(_ => OnGameResult()).AddTo(disposables);
			// The start signal is handled one frame later rather than on the frame it is raised.
			GameController.OnGameStarted.DelayFrame(1).Subscribe(OnGameStarted).AddTo(disposables);
			OrdersService.OnOrderCompleted.Subscribe(OnOrderCompleted).AddTo(disposables);
		}

		private void OnTutorialPhase(TutorialPhase phase) {
			if (phase == TutorialPhase.CameraControl) {
				Funnel.FtueEvent("Tutorial1Start");
			}

			if (phase == TutorialPhase.Tut1End) {
				Funnel.FtueEvent("Tutorial1End");
			}

			if (phase == TutorialPhase.Tut2Input) {
				Funnel.FtueEvent("Tutorial2Start");
			}

			if (phase == TutorialPhase.Tut2End) {
				Funnel.FtueEvent("Tutorial2End");
			}
		}

		private void OnGameResult() {
			if (TutorialService.IsFirstTutorial(Biome)) {
				Funnel.FtueEvent("Tutorial1Finished");
			}

			if (TutorialService.IsSecondTutorial(Biome)) {
				Funnel.FtueEvent("Tutorial2Finished");
			}

			// The count is read when the result arrives. Counts of 3 and 4 here pair with counts
			// of 2 and 3 at a new game start, marking the first and second counted games.
			if (GetFinishedGames() == 3) {
				Funnel.FtueEvent("FirstGameFinished");
			}

			if (GetFinishedGames() == 4) {
				Funnel.FtueEvent("MenuSecondGameFinishedLanding");
			}
		}

		private void OnGameStarted(bool newGame) {
			// Starts that are not new games send nothing.
			if (!newGame) {
				return;
			}

			if (GetFinishedGames() == 2) {
				Funnel.FtueEvent("FirstGameStarted");
			}

			if (GetFinishedGames() == 3) {
				Funnel.FtueEvent("SecondGameStarted");
			}
		}

		private void OnOrderCompleted(OrderState order) {
			// Order completions count only while a tutorial biome is active. The order's model
			// value is put into the event name.
			if (!TutorialService.IsAnyTutorial(Biome)) {
				return;
			}

			Funnel.FtueEvent($"TutorialOrderFinished_{order.model}");
		}

		private int GetFinishedGames() {
			return MetaStateService.Stats.gamesFinished;
		}
	}
}
