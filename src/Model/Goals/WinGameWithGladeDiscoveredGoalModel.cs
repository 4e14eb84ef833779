/*
 * A goal that is met by winning a game on sufficient difficulty after discovering a configured
 * number of glades, compared through an operator. GameFinished runs its checks in order and raises
 * state.amount once, so meta progress only ever reads 0/1 or 1/1. The in-game progress text reads
 * the live glade count from the stats service, not from the saved state.
 */
using Rendania.Buildings;
using Newtonsoft.Json;
using UnityEngine;

namespace Rendania.Model.Goals
{
    [CreateAssetMenu(menuName = "Rendania/Goals/Win Game With Glade Discovered")]
    public class WinGameWithGladeDiscoveredGoalModel : GoalModel
    {
        [SerializeField] int gladesAmount;
        [SerializeField] AmountOperator amountOperator = AmountOperator.MoreThen;
        [SerializeField] bool dangerousOnly;

        protected override string GetDescriptionInfo
            => "{0} - required, {1} - difficulty";

        protected override string GetDescription()
            => GetText(
                description.key,
                gladesAmount,
                GetDifficultyName()
            );

        public override float GetMetaProgress(GoalState state)
            => state.amount / 1f;

        public override string GetMetaProgressText(GoalState state)
            => $"{state.amount}/1";

        public override string GetGameProgressText(GoalState state)
            => !IsSufficientDifficulty()
                ? GetNAText()
                : $"{GetGameplayAmount()}/{gladesAmount}";

        public override bool IsCompleted(GoalState state)
            => state.amount >= 1;

        public override void GameFinished(GoalState state, bool hasWon)
        {
            // Once the goal is completed, later games change nothing.
            if (state.completed)
                return;

            if (!hasWon)
                return;

            if (!IsSufficientDifficulty())
                return;

            if (!EnoughToComplete(state))
                return;

            state.amount++;
            state.completed = IsCompleted(state);
        }

        bool EnoughToComplete(GoalState state)
            => AmountMatch(GetGameplayAmount(), gladesAmount, amountOperator);

        int GetGameplayAmount()
            => SO.StatsService.CountDiscoveredGlades(
                dangerousOnly ? DangerLevel.HighDanger : DangerLevel.LowDanger
            );

        public override string GetDynamicText(int index)
        {
            // Only index 0 has dynamic text, the required glade count; every other index yields
            // null.
            return index switch
            {
                0 => gladesAmount.ToString(),
                _ => null,
            };
        }
    }
}
