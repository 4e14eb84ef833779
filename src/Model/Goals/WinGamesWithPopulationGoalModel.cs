/*
 * Counts won games at sufficient difficulty that end with a villager count of at least
 * minPopulation, toward a target of amount wins. The in-game text shows current villagers against
 * minPopulation, while meta progress shows wins against amount.
 */
using UnityEngine;

namespace Rendania.Model.Goals
{
  [CreateAssetMenu(menuName = "Rendania/Goals/Win Games With Population")]
  public class WinGamesWithPopulationGoalModel : GoalModel
  {
    public int amount;
    public int minPopulation;

    protected override string GetDescriptionInfo =>
      $"{{0}} - required, {{1}} - min population, {{2}} - difficulty";

    protected override string GetDescription() =>
      GetText(description.key, amount, minPopulation, GetDifficultyName());

    /// <summary>
    /// The float cast keeps fractions, so 1 of 3 wins gives about 0.33.
    /// </summary>
    public override float GetMetaProgress(GoalState state) =>
      (float)state.amount / amount;

    public override string GetMetaProgressText(GoalState state) =>
      $"{state.amount}/{amount}";

    public override string GetGameProgressText(GoalState state)
    {
      if (!IsSufficientDifficulty())
        return GetNAText();
      return $"{GetGameplayAmount()}/{minPopulation}";
    }

    public override bool IsCompleted(GoalState state) => state.amount >= amount;

    public override void GameFinished(GoalState state, bool hasWon)
    {
      if (state.completed) return;
      if (!hasWon) return;
      // Population is read when GameFinished runs, so only the end-of-game count matters.
      if (!HasEnoughPopulation()) return;
      if (!IsSufficientDifficulty()) return;

      state.amount++;
      state.completed = IsCompleted(state);
    }

    /// <summary>
    /// The limit is inclusive: exactly minPopulation villagers qualifies.
    /// </summary>
    private bool HasEnoughPopulation() => GetGameplayAmount() >= minPopulation;

    private int GetGameplayAmount() => SO.VillagersService.VillagerCount;
  }
}
