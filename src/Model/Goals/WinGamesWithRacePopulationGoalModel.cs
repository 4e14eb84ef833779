/*
 * Counts won games at sufficient difficulty that end with at least minPopulation villagers of one
 * race, toward a target of amount wins. GetGameplayAmount supplies the race count to both the
 * in-game progress text and the end-of-game check.
 */
using UnityEngine;

namespace Rendania.Model.Goals
{
  [CreateAssetMenu(menuName = "Rendania/Goals/Win Games With Race Population")]
  public class WinGamesWithRacePopulationGoalModel : GoalModel
  {
    public int amount;
    public int minPopulation;
    public RaceModel race;

    protected override string GetDescriptionInfo =>
      $"{{0}} - required, {{1}} - min population, {{2}} - race plural, {{3}} - difficulty";

    /// <summary>
    /// race.pluralName fills placeholder 2 in the localized description.
    /// </summary>
    protected override string GetDescription() =>
      GetText(description.key, amount, minPopulation, race.pluralName, GetDifficultyName());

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
      // Villagers of other races do not help meet minPopulation.
      if (!HasEnoughPopulation()) return;
      if (!IsSufficientDifficulty()) return;

      state.amount++;
      state.completed = IsCompleted(state);
    }

    /// <summary>
    /// The limit is inclusive, so with minPopulation 10, exactly 10 villagers of the race qualify.
    /// </summary>
    private bool HasEnoughPopulation() => GetGameplayAmount() >= minPopulation;

    /// <summary>
    /// Counts only villagers of the given race, looked up by the race's name.
    /// </summary>
    private int GetGameplayAmount() => SO.VillagersService.GetRaceAmount(race.Name);
  }
}
