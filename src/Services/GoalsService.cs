/*
 * Keeps the stored goal list in step with the configured goals and drives their completion and
 * reward lifecycle. On loading, after the meta state and ironman services are ready, it adds a
 * state for each configured goal that is not a cycle or legacy goal and is not yet stored. Unless
 * in ironman mode, it then lets each goal model re-check its completion. Two subjects announce
 * completion and reward. Rewarding an unshown goal marks it completed first, so OnGoalCompleted
 * fires before OnGoalRewarded.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Model.Goals;
using Rendania.Model.Meta;
using Rendania.Model.State;
using UniRx;

namespace Rendania.Services
{
    public class GoalsService : MetaService, IGoalsService
    {
        private MetaGoalsState State => MetaStateService.Goals;
        
        public Subject<GoalState> OnGoalCompleted { get; } = new Subject<GoalState>();
        public Subject<GoalState> OnGoalRewarded { get; } = new Subject<GoalState>();

        protected override IService[] GetDependencies() => new IService[] { MetaStateService, IronmanService };

        protected override UniTask OnLoading()
        {
            CheckForNewGoals();
            VerifyCompletion();
            return base.OnLoading();
        }

        private void VerifyCompletion()
        {
            if (IsIronman)
                return;
            
            foreach (var gs in State.goals)
                Settings.GetGoal(gs.model).VerifyCompletion(gs);
        }

        private void CheckForNewGoals()
        {
            // The names are snapshotted before the loop, so adding to State.goals while looping is
            // harmless. New goals are compared only against goals stored before this call.
            List<string> states = State.goals.Select(g => g.model).ToList();
            foreach (var goal in Settings.goals)
                if (ShouldCreateNewGoal(states, goal))
                    State.goals.Add(CreateNewGoal(goal));
        }

        private bool ShouldCreateNewGoal(List<string> states, GoalModel model)
        {
            return !model.isCycleGoal && !model.isLegacy && !states.Contains(model.Name);
        }

        private GoalState CreateNewGoal(GoalModel model)
        {
            return new GoalState(model);
        }

        public void RewardGoal(GoalState state, GoalModel model)
        {
            if (!state.shown)
                MarkAsCompleted(state);

            state.rewarded = true;
            state.tracked = false;
            foreach (MetaRewardModel reward in model.rewards)
                reward.MarkForConsumption();
            OnGoalRewarded.OnNext(state);
        }

        public void ResetUncompletedGoals()
        {
            foreach (var gs in State.goals)
            {
                // Resets only unfinished goals whose model opts into a cycle reset; completed
                // goals keep their state.
                if (
                    !gs.completed
                    && Settings.GetGoal(gs.model).resetWithCycle
                )
                    gs.Reset();
            }
        }

        public void MarkAsCompleted(GoalState state)
        {
            state.shown = true;
            OnGoalCompleted.OnNext(state);
        }

        public int CountGoalsToCollect()
        {
            // Counts goals that are completed but not yet rewarded.
            return State.goals.Count(g => g.completed && !g.rewarded);
        }
    }
}
