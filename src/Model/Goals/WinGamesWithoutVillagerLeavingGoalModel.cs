/*
 * Counts won games at sufficient difficulty that end with no more than maxLeft villagers having
 * left, toward a target of amount wins. The in-game text shows departures so far against the
 * limit, and meta progress shows wins against amount.
 */
using UnityEngine;

namespace Rendania.Model.Goals
{
  [CreateAssetMenu(menuName = "Rendania/Goals/Win Games Without Villager Leaving")]
  public class WinGamesWithoutVillagerLeavingGoalModel : GoalModel
  {
    public int amount;
    public int maxLeft;

    protected override string GetDescriptionInfo =>
      $"{{0}} - required, {{1}} - max left, {{2}} - difficulty";

    protected override string GetDescription() =>
      GetText(description.key, amount, maxLeft, GetDifficultyName());

    public override float GetMetaProgress(GoalState state) =>
      (float)state.amount / amount;

    public override string GetMetaProgressText(GoalState state) =>
      $"{state.amount}/{amount}";

    public override string GetGameProgressText(GoalState state)
    {
      if (!IsSufficientDifficulty())
        return GetNAText();
      // Shows departures so far against the allowed maximum, not the number of won games.
      return $"{GetGameplayAmount()}/{maxLeft}";
    }

    public override bool IsCompleted(GoalState state) => state.amount >= amount;

    public override void GameFinished(GoalState state, bool hasWon)
    {
      if (state.completed) return;
      if (!hasWon) return;
      if (!LeftFewEnough()) return;
      if (!IsSufficientDifficulty()) return;

      state.amount++;
      state.completed = IsCompleted(state);
    }

    /// <summary>
    /// The limit is inclusive: with maxLeft 0, a single departure disqualifies the game.
    /// </summary>
    private bool LeftFewEnough() => GetGameplayAmount() <= maxLeft;

    /// <summary>
    /// Reads the game's cumulative left-villager stat at the moment it is called.
    /// </summary>
    private int GetGameplayAmount() => SO.StateService.Stats.leftVillagers;
  }
}
