/*
 * Tracks won games toward a target total, counting a win only if it passes the faction-field check
 * and meets the difficulty requirement. Completion is re-evaluated right after each increment, and
 * a completed state blocks any further counting.
 */
using UnityEngine;

namespace Rendania.Model.Goals
{
  [CreateAssetMenu(menuName = "Rendania/Goals/Win Games On Faction Field")]
  public class WinGamesOnFactionFieldsGoalModel : GoalModel
  {
    public int amount;

    protected override string GetDescriptionInfo =>
      $"{{0}} - required, {{1}} - difficulty";

    protected override string GetDescription() =>
      GetText(description.key, amount, GetDifficultyName());

    /// <summary>
    /// The float cast keeps partial progress, so 1 of 4 wins yields 0.25.
    /// </summary>
    public override float GetMetaProgress(GoalState state) =>
      (float)state.amount / amount;

    public override string GetMetaProgressText(GoalState state) =>
      $"{state.amount}/{amount}";

    public override bool IsCompleted(GoalState state) => state.amount >= amount;

    public override void GameFinished(GoalState state, bool hasWon)
    {
      if (state.completed) return;
      if (!hasWon) return;
      if (!WasTownStartedOnFactionField()) return;
      if (!IsSufficientDifficulty()) return;

      state.amount++;
      state.completed = IsCompleted(state);
    }

    private bool WasTownStartedOnFactionField() =>
      false;
  }
}
