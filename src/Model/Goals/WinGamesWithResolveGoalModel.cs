/*
 * A goal that is met by winning a set number of games on sufficient difficulty in which reputation
 * from the Resolve source totals at least minResolve. During a game, ReputationGained adds that
 * reputation to inGameFloatProgress. GameFinished counts the game if it was won and the tally was
 * reached, then clears the tally either way so every game starts from zero.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Rendania.Model.Goals
{
    [CreateAssetMenu(menuName = "Rendania/Goals/Win Games With Resolve")]
    public class WinGamesWithResolveGoalModel : GoalModel
    {
        public int amount;
        public int minResolve;

        protected override string GetDescriptionInfo
            => "{0} - required, {1} - resolve, {2} - difficulty";

        protected override string GetDescription()
            => GetText(
                description.key,
                amount,
                minResolve,
                GetDifficultyName()
            );

        public override float GetMetaProgress(GoalState state)
            => (float) state.amount / amount;

        public override string GetMetaProgressText(GoalState state)
            => $"{state.amount}/{amount}";

        public override string GetGameProgressText(GoalState state)
            => !IsSufficientDifficulty()
                ? GetNAText()
                : $"{state.inGameFloatProgress:0.#}/{minResolve}";

        public override bool IsCompleted(GoalState state)
            => state.amount >= amount;

        public void ReputationGained(GoalState state, Services.ReputationChange change)
        {
            if (change.source != Rendania.Services.ReputationChangeSource.Resolve)
                return;

            // Below the required difficulty nothing is added, so such games can never reach
            // minResolve.
            if (!IsSufficientDifficulty())
                return;

            state.inGameFloatProgress += change.amount;
        }

        public override void GameFinished(GoalState state, bool hasWon)
        {
            if (state.completed)
                return;

            if (!hasWon || !GainedEnoughFromResolve(state))
            {
                state.inGameFloatProgress = 0;
                return;
            }

            state.amount++;
            state.inGameFloatProgress = 0;
            state.completed = IsCompleted(state);
        }

        bool GainedEnoughFromResolve(GoalState state)
            => state.inGameFloatProgress >= minResolve;
    }
}
