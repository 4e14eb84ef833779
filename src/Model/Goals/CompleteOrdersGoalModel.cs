/*
 * Counts completed orders toward a goal. The game calls OrderCompleted once per order, and the
 * saved counter goes up by one when the goal is still open, the order qualifies and the run's
 * difficulty is high enough; completion is then checked again. With inOneGame set, GameFinished
 * clears an unfinished counter after each game, so the whole target must be met within one game.
 */
using Rendania.Model.State;
using UnityEngine;

namespace Rendania.Model.Goals
{
  [CreateAssetMenu(menuName = "Rendania/Goals/Complete Orders")]
  public class CompleteOrdersGoalModel : GoalModel
  {
    public int amount;
    public bool timedOnly;
    public bool inOneGame;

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
      return (float)state.amount / amount;
    }

    public override string GetMetaProgressText(GoalState state)
    {
      return $"{state.amount}/{amount}";
    }

    public override bool IsCompleted(GoalState state)
    {
      return state.amount >= amount;
    }

    public void OrderCompleted(GoalState state, bool canBeFailed)
    {
      if (state.completed)
        return;

      // With timedOnly set, only orders that could have been failed count, and orders that could
      // not be failed are skipped.
      if (timedOnly && !canBeFailed)
        return;

      if (!IsSufficientDifficulty())
        return;

      state.amount++;
      state.completed = IsCompleted(state);
    }

    public override void GameFinished(GoalState state, bool hasWon)
    {
      if (ShouldReset(state))
        state.amount = 0;
    }

    private bool ShouldReset(GoalState state)
    {
      return !state.completed && inOneGame;
    }
  }

}
