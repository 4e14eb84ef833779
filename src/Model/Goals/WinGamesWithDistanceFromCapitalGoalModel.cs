/*
 * Counts won games at sufficient difficulty whose world map field lies at least distance away from
 * the map origin, toward a target of amount wins. Each qualifying win increments the stored count
 * and re-evaluates completion.
 */
using Rendania.WorldMap;
using UnityEngine;

namespace Rendania.Model.Goals
{
  [CreateAssetMenu(menuName = "Rendania/Goals/Win Games With Distance From Capital")]
  public class WinGamesWithDistanceFromCapitalGoalModel : GoalModel
  {
    public int amount;
    public int distance;

    protected override string GetDescriptionInfo =>
      $"{{0}} - required, {{1}} - distance, {{2}} - difficulty";

    protected override string GetDescription() =>
      GetText(description.key, amount, distance, GetDifficultyName());

    /// <summary>
    /// The float cast keeps fractions, so 2 of 8 wins gives 0.25.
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
      if (!IsCurrentFieldCloseEnough()) return;
      if (!IsSufficientDifficulty()) return;

      state.amount++;
      state.completed = IsCompleted(state);
    }

    /// <summary>
    /// Passes when the cubic distance from the game's field to the zero coordinate is at least
    /// distance: with distance 3, a field 2 away fails and one 4 away passes.
    /// </summary>
    private bool IsCurrentFieldCloseEnough() =>
      SO.StateService.Conditions.worldMapField
       .CubicDistanceTo(Vector3Int.zero)
     >= distance;
  }
}
