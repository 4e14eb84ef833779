/*
 * Counts won games at sufficient difficulty in which no embark points were spent, toward a target
 * of gamesAmount wins. Each qualifying win increments the stored count and re-evaluates
 * completion.
 */
using UnityEngine;

namespace Rendania.Model.Goals
{
  [CreateAssetMenu(menuName = "Rendania/Goals/Win Games Without Embark Bonuses")]
  public class WinGamesWithoutEmbarkBonusesGoalModel : GoalModel
  {
    public int gamesAmount;

    protected override string GetDescriptionInfo =>
      $"{{0}} - games amount, {{1}} - difficulty";

    protected override string GetDescription() =>
      GetText(description.key, gamesAmount, GetDifficultyName());

    /// <summary>
    /// The float cast keeps fractions, so 1 of 4 games gives 0.25.
    /// </summary>
    public override float GetMetaProgress(GoalState state) =>
      (float)state.amount / gamesAmount;

    public override string GetMetaProgressText(GoalState state) =>
      $"{state.amount}/{gamesAmount}";

    public override bool IsCompleted(GoalState state) => state.amount >= gamesAmount;

    public override void GameFinished(GoalState state, bool hasWon)
    {
      if (state.completed) return;
      if (!hasWon) return;
      if (!IsSufficientDifficulty()) return;
      // Any spending, even a single point, disqualifies the game.
      if (HasSpentAnyEmbarkPoints()) return;

      state.amount++;
      state.completed = IsCompleted(state);
    }

    private bool HasSpentAnyEmbarkPoints() =>
      SO.StateService.Conditions.embarkPointsUsed > 0;
  }
}
