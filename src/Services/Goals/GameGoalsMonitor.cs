/*
 * Routes gameplay events to the goal models of goals still in progress. Init stores the goal
 * states and sorts each monitored state into a dictionary chosen by the type of its model. It then
 * subscribes to glade reveals, order completions, reputation changes and per-frame updates, and
 * each handler forwards to every entry of the matching dictionaries. The subscriptions go into a
 * CompositeDisposable supplied by the caller, which Dispose releases. RecalculateGameGoals runs
 * separately at game end and rechecks every stored state.
 */
using System;
using System.Collections.Generic;
using Rendania.Model.Goals;
using Rendania.Model.Orders;
using Rendania.Model.State;
using UniRx;

namespace Rendania.Services.Goals {
	public class GameGoalsMonitor : Serviceable, IDisposable {
		/// <summary>
		/// Each map pairs a goal's saved state with its model. A state lands in at most one map,
		/// picked by the type switch in MonitorGoal.
		/// </summary>
		private readonly Dictionary<GoalState, GladeDiscoveryGoalModel> gladesDiscovery = new();
		private readonly Dictionary<GoalState, GladeDiscoveryInYearsGoalModel> gladesDiscoveryInYears = new();
		private readonly Dictionary<GoalState, CompleteOrdersGoalModel> completeOrders = new();
		private readonly Dictionary<GoalState, WinWithCompletedOrdersGoalModel> winWithOrders = new();
		private readonly Dictionary<GoalState, ResolveReputationGoalModel> resolveReputation = new();
		private readonly Dictionary<GoalState, WinGamesWithResolveGoalModel> winGamesWithResolve = new();
		private readonly Dictionary<GoalState, FulfillNeedsGoalModel> fulfillNeeds = new();

		private CompositeDisposable disposables;
		private List<GoalState> states;

		public void Init(List<GoalState> states, CompositeDisposable disposables) {
			this.states = states;
			this.disposables = disposables;

			// The dictionaries are filled before any subscription exists. Each state may be sorted
			// only once, since Dictionary.Add throws on a key already present.
			MonitorCurrentGoals();
			PrepareForGlades();
			PrepareForOrders();
			PrepareForReputation();
			PrepareForUpdate();
		}

		private void MonitorCurrentGoals() {
			foreach (GoalState state in states) {
				if (ShouldBeMonitored(state)) {
					MonitorGoal(state);
				}
			}
		}

		/// <summary>
		/// Excludes completed goals, legacy goals and, in demo builds, goals whose model is not
		/// marked as available in the demo.
		/// </summary>
		private bool ShouldBeMonitored(GoalState state) {
			if (state.completed) {
				return false;
			}

			if (state.isLegacy) {
				return false;
			}

			if (IsLockedByDemo(state)) {
				return false;
			}

			return true;
		}

		private bool IsLockedByDemo(GoalState state) {
			// In a non-demo build this is always false, so no goal is filtered out for demo
			// reasons.
			return Build.isDemo && !GetModel(state).isInDemo;
		}

		private void MonitorGoal(GoalState state) {
			MonitorGoal(state, GetModel(state));
		}

		/// <summary>
		/// A model type not listed in the switch is stored nowhere and gets no event calls. It
		/// still receives GameFinished through RecalculateGameGoals.
		/// </summary>
		private void MonitorGoal(GoalState state, GoalModel model) {
			switch (model) {
				case GladeDiscoveryGoalModel goal:
					gladesDiscovery.Add(state, goal);
					break;
				case GladeDiscoveryInYearsGoalModel goal:
					gladesDiscoveryInYears.Add(state, goal);
					break;
				case CompleteOrdersGoalModel goal:
					completeOrders.Add(state, goal);
					break;
				case WinWithCompletedOrdersGoalModel goal:
					winWithOrders.Add(state, goal);
					break;
				case ResolveReputationGoalModel goal:
					resolveReputation.Add(state, goal);
					break;
				case WinGamesWithResolveGoalModel goal:
					winGamesWithResolve.Add(state, goal);
					break;
				case FulfillNeedsGoalModel goal:
					fulfillNeeds.Add(state, goal);
					break;
			}
		}

		private void PrepareForGlades() {
			GladesService.OnGladeRevealed.Subscribe(GladeDiscovered).AddTo(disposables);
		}

		private void PrepareForOrders() {
			OrdersService.OnOrderCompleted.Subscribe(OrderCompleted).AddTo(disposables);
		}

		private void PrepareForReputation() {
			ReputationService.OnReputationChanged.Subscribe(ReputationChanged).AddTo(disposables);
		}

		private void PrepareForUpdate() {
			// Fulfill-needs goals have no event source here and are instead polled once per frame.
			RXService.EveryUpdate().Subscribe(_ => Update()).AddTo(disposables);
		}

		private void OrderCompleted(OrderState state) {
			foreach (var (goalState, goal) in completeOrders) {
				// Each goal is told whether the completed order's settings mark it as able to
				// fail. The order settings are looked up once per goal.
				goal.OrderCompleted(goalState, Settings.GetOrder(state.model).canBeFailed);
			}

			foreach (var (goalState, goal) in winWithOrders) {
				goal.OrderCompleted(goalState, Settings.GetOrder(state.model).canBeFailed);
			}
		}

		private void ReputationChanged(ReputationChange change) {
			foreach (var (goalState, goal) in resolveReputation) {
				goal.ReputationGained(goalState, change);
			}

			foreach (var (goalState, goal) in winGamesWithResolve) {
				goal.ReputationGained(goalState, change);
			}
		}

		private void GladeDiscovered(GladeState glade) {
			foreach (var (goalState, goal) in gladesDiscovery) {
				goal.GladeDiscovered(goalState, glade);
			}

			foreach (var (goalState, goal) in gladesDiscoveryInYears) {
				goal.GladeDiscovered(goalState, glade);
			}
		}

		private void Update() {
			foreach (var (goalState, goal) in fulfillNeeds) {
				goal.OnUpdate(goalState);
			}
		}

		/// <summary>
		/// Rechecks ShouldBeMonitored on every stored state instead of using the dictionaries, so
		/// it also covers model types no handler serves. Any state already marked completed is
		/// skipped.
		/// </summary>
		public void RecalculateGameGoals(bool hasWon) {
			foreach (var state in states) {
				if (ShouldBeMonitored(state)) {
					GetModel(state).GameFinished(state, hasWon);
				}
			}
		}

		public void Dispose() {
			// The null check covers a call made before Init. The disposables belong to the caller,
			// so disposing them here also releases anything else the caller added to them.
			disposables?.Dispose();
		}

		private GoalModel GetModel(GoalState state) {
			return Settings.GetGoal(state.model);
		}
	}
}
