/*
 * Counts won games at sufficient difficulty that end with no more than maxDead dead villagers,
 * toward a target of amount wins. The in-game text shows deaths so far against the limit, and meta
 * progress shows wins against amount.
 */
using UnityEngine;

namespace Rendania.Model.Goals
{
  [CreateAssetMenu(menuName = "Rendania/Goals/Win Games Without Villager Dying")]
  public class WinGamesWithoutVillagerDyingGoalModel : GoalModel
  {
    public int amount;
    public int maxDead;

    protected override string GetDescriptionInfo =>
      $"{{0}} - required, {{1}} - max dead, {{2}} - difficulty";

    protected override string GetDescription() =>
      GetText(description.key, amount, maxDead, GetDifficultyName());

    public override float GetMetaProgress(GoalState state) =>
      (float)state.amount / amount;

    public override string GetMetaProgressText(GoalState state) =>
      $"{state.amount}/{amount}";

    public override string GetGameProgressText(GoalState state)
    {
      if (!IsSufficientDifficulty())
        return GetNAText();
      // Shows deaths so far against the allowed maximum, not the number of won games.
      return $"{GetGameplayAmount()}/{maxDead}";
    }

    public override bool IsCompleted(GoalState state) => state.amount >= amount;

    public override void GameFinished(GoalState state, bool hasWon)
    {
      if (state.completed) return;
      if (!hasWon) return;
      if (!DiedFewEnough()) return;
      if (!IsSufficientDifficulty()) return;

      state.amount++;
      state.completed = IsCompleted(state);
    }

    /// <summary>
    /// The limit is inclusive: with maxDead 2, two deaths still qualify and a third fails.
    /// </summary>
    private bool DiedFewEnough() => GetGameplayAmount() <= maxDead;

    /// <summary>
    /// Reads the game's cumulative dead-villager stat at the moment it is called.
    /// </summary>
    private int GetGameplayAmount() => SO.StateService.Stats.deadVillagers;
  }
}
