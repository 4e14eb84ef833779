/*
 * Runs two goal monitors during a game, one for meta goals and one for the active cycle's goals.
 * On loading, unless the game is already finished, each monitor is initialized only when its
 * activation rules pass. The regular monitor additionally needs a non-ironman game with goals
 * enabled by meta perks. RecalculateGameGoals passes the win flag to each active monitor and then
 * disposes it.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Model.Goals;
using Rendania.Services.Goals;

namespace Rendania.Services
{
	public class GameGoalsService : GameService, IGameGoalsService
	{
		private readonly GameGoalsMonitor monitor = new();
		private readonly GameGoalsMonitor cycleMonitor = new();

		protected override IService[] GetDependencies() => new IService[] {
			Serviceable.StateService,
			Serviceable.ReputationService,
			Serviceable.GameContentService,
			Serviceable.BiomeService,
		};

		protected override UniTask OnLoading()
		{
			// A finished game sets up no monitors, so later recalculation works on uninitialized
			// monitors.
			if (Serviceable.ReputationService.IsGameFinished())
			{
				return base.OnLoading();
			}

			SetUpRegularMonitor();
			SetUpCycleMonitor();

			return base.OnLoading();
		}

		private void SetUpRegularMonitor()
		{
			if (!ShouldRegularBeActive())
			{
				return;
			}

			monitor.Init(Serviceable.MetaStateService.Goals.goals, destroyDisposables);
		}

		private void SetUpCycleMonitor()
		{
			if (!ShouldCycleBeActive())
			{
				return;
			}

			cycleMonitor.Init(Serviceable.WorldStateService.Cycle.activeCycleGoals, destroyDisposables);
		}

		/// <summary>
		/// Regular goals need everything cycle goals need, plus no ironman and goals enabled by
		/// meta perks; an ironman game with goals active tracks only cycle goals.
		/// </summary>
		private bool ShouldRegularBeActive() => ShouldAnyBeActive() && !Serviceable.IsIronman && Serviceable.MetaPerksService.AreGoalsEnabled();

		private bool ShouldCycleBeActive() => ShouldAnyBeActive();

		private bool ShouldAnyBeActive() =>
			Serviceable.Settings.goalsConfig.isActive
			&& !Serviceable.ConditionsService.IsCustomGame()
			&& !Serviceable.ConditionsService.IsChallange()
			&& !Serviceable.TutorialService.IsAnyTutorial(Serviceable.Biome);

		public void MarkGoalsAsShown()
		{
			foreach (var goal in Serviceable.MetaStateService.Goals.goals)
			{
				// Only goals that are completed and not yet shown are passed on.
				if (!goal.completed || goal.shown)
				{
					continue;
				}

				Serviceable.GoalsService.MarkAsCompleted(goal);
			}
		}

		public void RecalculateGameGoals()
		{
			RecalculateRegularGoals();
			RecalculateCycleGoals();
		}

		private void RecalculateRegularGoals()
		{
			if (!ShouldRegularBeActive())
			{
				return;
			}

			// Both active checks are evaluated again here, and each monitor is disposed right
			// after its recalculation.
			monitor.RecalculateGameGoals(HasWon());
			monitor.Dispose();
		}

		private void RecalculateCycleGoals()
		{
			if (!ShouldCycleBeActive())
			{
				return;
			}

			cycleMonitor.RecalculateGameGoals(HasWon());
			cycleMonitor.Dispose();
		}

		private bool HasWon() => Serviceable.StateService.GameObjectives.hasWon;

		public List<string> GetUnshownCompletedGoals()
		{
			return Serviceable.MetaStateService.Goals.goals
				.Where(g => g.completed && !g.shown)
				.Select(g => g.model).ToList();
		}
	}
}
