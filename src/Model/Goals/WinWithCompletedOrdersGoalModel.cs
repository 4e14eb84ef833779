/*
 * A goal that is met by completing a set number of orders within a single won game on sufficient
 * difficulty, optionally counting timed orders only. OrderCompleted counts during play, and
 * GameFinished keeps the count only if it reaches the target; otherwise the count is reset.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Rendania.Model.Goals
{
    [CreateAssetMenu(menuName = "Rendania/Goals/Win With Completed Orders")]
    public class WinWithCompletedOrdersGoalModel : GoalModel
    {
        public int amount;
        public bool timedOnly;

        protected override string GetDescriptionInfo
            => "{0} - required, {1} - difficulty";

        protected override string GetDescription()
            => GetText(
                description.key,
                amount,
                GetDifficultyName()
            );

        public override float GetMetaProgress(GoalState state)
            => (float) state.amount / amount;

        public override string GetMetaProgressText(GoalState state)
            => $"{state.amount}/{amount}";

        public override bool IsCompleted(GoalState state)
            => state.amount >= amount;

        public void OrderCompleted(GoalState state, bool canBeFailed)
        {
            if (state.completed)
                return;

            // With timedOnly set, orders that cannot fail are ignored.
            if (timedOnly && !canBeFailed)
                return;

            if (!IsSufficientDifficulty())
                return;

            state.amount++;
        }

        public override void GameFinished(GoalState state, bool hasWon)
        {
            if (state.completed)
                return;

            // A loss zeroes the count, so the IsCompleted check below is false.
            if (!hasWon)
                state.amount = 0;

            state.completed = IsCompleted(state);

            // Counts never carry over between games: 3 of 5 at the end of a won game goes back to
            // 0.
            if (!state.completed)
                state.amount = 0;
        }
    }
}
