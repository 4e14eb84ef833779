/*
 * Keeps meta-level goal bookkeeping: goals are marked completed and rewarded, each announced
 * through a subject, and goals awaiting collection are counted.
 */
using Rendania.Model.Goals;
using UnityEngine;
using UniRx;

namespace Rendania.Services
{
    public interface IGoalsService : IMetaService, IService
    {
        Subject<GoalState> OnGoalCompleted { get; }
        Subject<GoalState> OnGoalRewarded { get; }

        void MarkAsCompleted(GoalState state);
        /// <summary>
        /// Rewarding needs both the goal's state and its model.
        /// </summary>
        void RewardGoal(GoalState state, GoalModel model);
        void ResetUncompletedGoals();
        int CountGoalsToCollect();
    }
}
