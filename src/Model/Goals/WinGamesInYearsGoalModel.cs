/*
 * Counts won games that end by year maxYears at or above the minimum difficulty, across games,
 * until gamesAmount is reached. Losses, late wins and low-difficulty runs leave the counter
 * unchanged.
 */
using UnityEngine;

namespace Rendania.Model.Goals
{
  [CreateAssetMenu(menuName = "Rendania/Goals/Win Games In Years")]
  public class WinGamesInYearsGoalModel : GoalModel
  {
    public int gamesAmount;
    public int maxYears;

    protected override string GetDescriptionInfo => "{0} - games, {1} - max years, {2} - difficulty";

    protected override string GetDescription()
    {
      return GetText(
          description.key,
          gamesAmount,
          maxYears,
          GetDifficultyName()
      );
    }

    public override float GetMetaProgress(GoalState state)
    {
      return (float)state.amount / gamesAmount;
    }

    public override string GetMetaProgressText(GoalState state)
    {
      return $"{state.amount}/{gamesAmount}";
    }

    public override bool IsCompleted(GoalState state)
    {
      return state.amount >= gamesAmount;
    }

    public override void GameFinished(GoalState state, bool hasWon)
    {
      if (state.completed || !hasWon)
        return;

      if (!IsSufficientDifficulty())
        return;

      if (IsTooLate())
        return;

      state.amount++;
      state.completed = IsCompleted(state);
    }

    private bool IsTooLate()
    {
      // The deadline is inclusive: with maxYears 6, a win in year 6 counts and a win in year 7
      // does not.
      return SO.CalendarService.Year > maxYears;
    }
  }

}
