/*
 * Counts won games at sufficient difficulty whose highest reputation penalty stayed at or below
 * maxAmount, toward a target of amount wins. GetGameplayAmount reads that penalty for both the
 * in-game progress text and the end-of-game check.
 */
using UnityEngine;

namespace Rendania.Model.Goals
{
  [CreateAssetMenu(menuName = "Rendania/Goals/Win Games Without Reputation Penalty")]
  public class WinGamesWithoutReputationPenaltyGoalModel : GoalModel
  {
    public int amount;

    /// <summary>
    /// This is the highest penalty allowed within one game, not a number of games.
    /// </summary>
    public int maxAmount;

    protected override string GetDescriptionInfo =>
      $"{{0}} - required, {{1}} - max penalty, {{2}} - difficulty";

    protected override string GetDescription() =>
      GetText(description.key, amount, maxAmount, GetDifficultyName());

    public override float GetMetaProgress(GoalState state) =>
      (float)state.amount / amount;

    public override string GetMetaProgressText(GoalState state) =>
      $"{state.amount}/{amount}";

    public override string GetGameProgressText(GoalState state)
    {
      if (!IsSufficientDifficulty())
        return GetNAText();
      // The cast truncates for display only: a penalty of 2.7 shows as 2, while the check still
      // compares 2.7.
      return $"{(int)GetGameplayAmount()}/{maxAmount}";
    }

    public override bool IsCompleted(GoalState state) => state.amount >= amount;

    public override void GameFinished(GoalState state, bool hasWon)
    {
      if (state.completed) return;
      if (!hasWon) return;
      if (!WasPenaltyLowEnough()) return;
      if (!IsSufficientDifficulty()) return;

      state.amount++;
      state.completed = IsCompleted(state);
    }

    /// <summary>
    /// The limit is inclusive, so with maxAmount 0, any positive penalty fails.
    /// </summary>
    private bool WasPenaltyLowEnough() => GetGameplayAmount() <= maxAmount;

    private float GetGameplayAmount() => SO.StateService.Stats.maxReputationPenalty;
  }
}
