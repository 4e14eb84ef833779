/*
 * Accumulates reputation gained from the Resolve source as a float, across games, until it reaches
 * amount. ReputationGained is the only method that writes the total. It ignores other sources,
 * finished goals and low-difficulty runs, and GameFinished leaves the total untouched.
 */
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Goals
{
  [CreateAssetMenu(menuName = "Rendania/Goals/Reputation Via Resolve")]
  public class ResolveReputationGoalModel : GoalModel
  {
    public int amount;

    protected override string GetDescriptionInfo => "{0} - required, {1} - difficulty";

    protected override string GetDescription()
    {
      return GetText(
          description.key,
          amount,
          GetDifficultyName()
      );
    }

    public override float GetMetaProgress(GoalState state)
    {
      return state.floatAmount / amount;
    }

    public override string GetMetaProgressText(GoalState state)
    {
      // The value is truncated for display, so 4.7 of 5 shows as 4/5 while the goal is still open.
      return $"{(int)state.floatAmount}/{amount}";
    }

    public override bool IsCompleted(GoalState state)
    {
      return state.floatAmount >= amount;
    }

    public void ReputationGained(GoalState state, ReputationChange change)
    {
      if (state.completed || change.source != ReputationChangeSource.Resolve)
        return;

      if (!IsSufficientDifficulty())
        return;

      state.floatAmount += change.amount;
      state.completed = IsCompleted(state);
    }

    public override void GameFinished(GoalState state, bool hasWon)
    {
    }
  }

}
