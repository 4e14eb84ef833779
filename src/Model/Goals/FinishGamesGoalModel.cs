/*
 * Counts finished games whether won or lost. While the goal is open and the run meets
 * minDifficulty, each GameFinished call adds one and then recomputes completed.
 */
using UnityEngine;

namespace Rendania.Model.Goals
{
  [CreateAssetMenu(menuName = "Rendania/Goals/Finish Games")]
  public class FinishGamesGoalModel : GoalModel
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

    public override void GameFinished(GoalState state, bool hasWon)
    {
      // After completion the counter is frozen, so later games leave amount at the value it had
      // when the goal completed.
      if (state.completed)
        return;

      if (!IsSufficientDifficulty())
        return;

      state.amount++;
      state.completed = IsCompleted(state);
    }
  }

}
