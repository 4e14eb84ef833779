/*
 * Counts won games at or above the minimum difficulty, adding one per qualifying win until amount
 * is reached. Losses and low-difficulty runs leave the counter unchanged.
 */
using UnityEngine;

namespace Rendania.Model.Goals
{
  [CreateAssetMenu(menuName = "Rendania/Goals/Win Games")]
  public class WinGamesGoalModel : GoalModel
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
      if (state.completed || !hasWon)
        return;

      if (!IsSufficientDifficulty())
        return;

      // For example, with amount 3 the third qualifying win sets the counter to 3 and completed to
      // true, and later wins return early.
      state.amount++;
      state.completed = IsCompleted(state);
    }
  }

}
