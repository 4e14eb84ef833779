/*
 * World event logic built around a goal. Execution adds a fresh state for the goal to the cycle's
 * active goals and clicks the event's field. At game end that state is looked up by goal name and
 * removed, and the event is marked for reward only if the goal was completed and the game was won.
 * The event can be drawn only while its goal is unlocked.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Rendania.Model.Goals;
using Rendania.Model.Meta;
using Rendania.WorldMap;
using UnityEngine;

namespace Rendania.Model.WorldEvents
{
    public class GoalWorldEventLogic : WorldEventLogic
    {
        [Space(20)]
        [Header("Logic")]
        [SerializeField] private GoalModel goal;
        [SerializeField] private LocaText rewardsDescription;
        [SerializeField] private CycleEffectModel[] rewards;

        protected override string TypeHeader => "=== Deed Logic ===";

        public override bool CanBeExecuted() => true;

        public override string GetExecutionBlockReason() => null;

        protected override string GetTextSourcesInfo() => "Sources: 0 - goal, 1 and up - rewards";

        /// <summary>
        /// Index 0 is the goal itself, and later indexes shift down by one, so index 3 gives
        /// rewards[2].
        /// </summary>
        protected override ITextArgSource GetTextArgSource(int sourceIndex)
        {
            if (sourceIndex == 0)
                return goal;

            sourceIndex--;

            return rewards.HasIndex(sourceIndex) ? rewards[sourceIndex] : null;
        }

        public override string GetResultDescription() => rewardsDescription.Text;

        protected override UniTask<bool> OnExecution(WorldEventState state)
        {
            Cycle.activeCycleGoals.Add(CreateNewGoalState());

            ClickOnField(state);

            return CompletedTask;
        }

        /// <summary>
        /// Cancelling clears every active cycle goal, not only the one this event added.
        /// </summary>
        protected override void OnExecutionCanceled(WorldEventState state) => Cycle.activeCycleGoals.Clear();

        protected override void OnGameStarted(WorldEventState state) { }

        protected override void OnGameFinished(WorldEventState state, bool hasWon)
        {
            // If no state is found, the method returns early without sending analytics, as happens
            // after a cancel has cleared the list.
            var goalState = Cycle.activeCycleGoals.Find(ev => ev.model == goal.Name);
            if (goalState == null)
                return;

            // The reported result is true only when the goal was completed and the game was won.
            SendResultAnalytics(state, goalState.completed && hasWon);
            Cycle.activeCycleGoals.Remove(goalState);

            if (!goalState.completed || !hasWon)
                return;

            MarkToReward(state);
        }

        private GoalState CreateNewGoalState() => new(goal);

        public override CycleEffectModel[] GetEffects() => rewards;

        public override bool CanBeDrawn() => goal.IsUnlocked();
    }
}
