/*
 * Counts won games at sufficient difficulty that end with at least buildingsAmount copies of a
 * building, optionally adding an allowed substitute. HasEnoughBuildings feeds both the in-game
 * progress text and the end-of-game check, so the two agree on what qualifies. Meta progress
 * compares stored wins with amount.
 */
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Goals
{
  [CreateAssetMenu(menuName = "Rendania/Goals/Win Games With Buildings")]
  public class WinGamesWithBuildingsGoalModel : GoalModel
  {
    public int amount;
    public BuildingModel building;
    /// <summary>
    /// When left empty, the substitute adds nothing to the building count.
    /// </summary>
    [AllowedNull]
    public BuildingModel substitute;
    public int buildingsAmount;

    protected override string GetDescriptionInfo =>
      $"{{0}} - required, {{1}} - building name, {{2}} - buildings amount, {{3}} - difficulty";

    protected override string GetDescription() =>
      GetText(description.key, amount, building.displayName, buildingsAmount,
        GetDifficultyName());

    public override float GetMetaProgress(GoalState state) =>
      (float)state.amount / amount;

    public override string GetMetaProgressText(GoalState state) =>
      $"{state.amount}/{amount}";

    public override string GetGameProgressText(GoalState state)
    {
      // Below the required difficulty this game cannot count, so a not-applicable text replaces
      // the numbers.
      if (!IsSufficientDifficulty())
        return GetNAText();
      // Adds one to the stored wins when the current game already holds enough buildings,
      // projecting the count if this game is won: 2 stored wins with enough buildings and amount 5
      // shows 3/5.
      return $"{state.amount + (HasEnoughBuildings() ? 1 : 0)}/{amount}";
    }

    public override bool IsCompleted(GoalState state) => state.amount >= amount;

    public override void GameFinished(GoalState state, bool hasWon)
    {
      if (state.completed) return;
      if (!hasWon) return;
      if (!HasEnoughBuildings()) return;
      if (!IsSufficientDifficulty()) return;

      state.amount++;
      state.completed = IsCompleted(state);
    }

    private bool HasEnoughBuildings() => GetGameplayAmount() >= buildingsAmount;

    /// <summary>
    /// Sums the counts for the main building and, if set, the substitute; 3 plus 1 meets a
    /// buildingsAmount of 4.
    /// </summary>
    private int GetGameplayAmount() =>
      SO.BuildingsService.GetBuildingAmount(building, false)
        + (substitute == null
          ? 0
          : SO.BuildingsService.GetBuildingAmount(substitute, false));
  }
}
