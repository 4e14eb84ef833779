/*
 * Keeps persistent statistics in the meta state's stats. When a new game starts, it counts the
 * start and clears the completed flag. When GameFinished is called, it updates the finished, won
 * and lost counts, records the highest won difficulty and seal, marks the game completed and
 * reports the result to analytics. Tutorial and custom games skip the counters but still get the
 * flag and the analytics.
 */
using Rendania.Model.State;
using UniRx;

namespace Rendania.Services {
	/// <summary>
	/// Updates persistable information gathered in meta state of the game, like game/win counts, best scores etc.
	/// </summary>
	public class MetaStatsGameUpdater : Serviceable {
		MetaStats MetaStats => Serviceable.MetaStateService.Stats;

		public void Init(CompositeDisposable disposables) =>
			Serviceable.GameController.OnGameStarted
				.Subscribe(GameStarted)
				.AddTo(disposables);

		/// <summary>
		/// Only new games change stats; a false flag leaves everything untouched.
		/// </summary>
		void GameStarted(bool newGame) {
			if( newGame ) {
				NewGameStarted();
			}
		}

		void NewGameStarted() {
			if( !ShouldIgnoreGameStats() ) {
				MetaStats.gamesStarted++;
			}
			MetaStats.lastGameCompleted = false;
			Serviceable.GameAnalyticsService.GameStart.NewGameStarted();
		}

		public void GameFinished(bool hasWon) {
			CountFinishedGames(hasWon);

			CheckForHighestDifficulty(hasWon);

			MarkGameAsFinished();

			SendFinishedAnalytics(hasWon);
		}

		void MarkGameAsFinished() {
			MetaStats.lastGameCompleted = true;
		}

		void CountFinishedGames(bool hasWon) {
			if( ShouldIgnoreGameStats() ) {
				return;
			}

			MetaStats.gamesFinished++;
			if( hasWon ) {
				MetaStats.gamesWon++;
			}
			else {
				MetaStats.gamesLost++;
			}
		}

		void SendFinishedAnalytics(bool hasWon) {
			Serviceable.GameAnalyticsService.GameResult.GameCompleted(hasWon);
		}

		void CheckForHighestDifficulty(bool hasWon) {
			if( !hasWon ) {
				return;
			}

			// Difficulty is recorded for any won game, even a non-regular one, because it comes
			// before the regular-game check; only the seal record requires a regular game.
			if( Serviceable.BiomeService.Difficulty.index > MetaStats.highestWonDifficulty ) {
				MetaStats.highestWonDifficulty = Serviceable.BiomeService.Difficulty.index;
			}

			if( IsNotRegularGame() ) {
				return;
			}

			if( HasWonHigherSeal() ) {
				MetaStats.highestWonSeal = Serviceable.GameSealService.GetCurrentWorldSeal().Name;
			}
		}

		bool HasWonHigherSeal() {
			if( !Serviceable.GameSealService.IsSealedBiome() ) {
				return false;
			}
			// With no seal stored yet, any sealed win counts as higher; otherwise the stored seal
			// name is looked up in settings and the difficulty indexes are compared.
			if( MetaStats.highestWonSeal.IsNone() ) {
				return true;
			}

			return Serviceable.GameSealService.GetCurrentWorldSeal().difficulty.index
				> Serviceable.Settings.GetWorldSeal(MetaStats.highestWonSeal).difficulty.index;
		}

		bool ShouldIgnoreGameStats() => Serviceable.TutorialService.IsAnyTutorial(Serviceable.Biome)
			|| Serviceable.ConditionsService.IsCustomGame();

		bool IsNotRegularGame() => Serviceable.ConditionsService.IsNotRegularGame();
	}
}
