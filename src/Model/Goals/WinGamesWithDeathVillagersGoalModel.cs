/*
 * Completes after a single won game at sufficient difficulty that ends with at least minDeaths
 * dead villagers. When maxYear is positive, that win must also come no later than that year. Meta
 * progress therefore uses a denominator of one, while the in-game text tracks deaths against
 * minDeaths.
 */
using UnityEngine;

namespace Rendania.Model.Goals
{
  [CreateAssetMenu(menuName = "Rendania/Goals/Win Games With Death Villagers")]
  public class WinGamesWithDeathVillagersGoalModel : GoalModel
  {
    public int minDeaths;
    public int maxYear;

    protected override string GetDescriptionInfo =>
      $"{{0}} - min deaths, {{1}} - difficulty, {{2}} - max year";

    protected override string GetDescription() =>
      GetText(description.key, minDeaths, GetDifficultyName(), maxYear);

    /// <summary>
    /// Dividing by 1f turns the integer count into a float, reaching 1 once the first qualifying
    /// win is counted.
    /// </summary>
    public override float GetMetaProgress(GoalState state) => state.amount / 1f;

    public override string GetMetaProgressText(GoalState state) => $"{state.amount}/1";

    public override string GetGameProgressText(GoalState state)
    {
      if (!IsSufficientDifficulty())
        return GetNAText();
      return $"{SO.StateService.Stats.deadVillagers}/{minDeaths}";
    }

    public override bool IsCompleted(GoalState state) => state.amount >= 1;

    public override void GameFinished(GoalState state, bool hasWon)
    {
      if (state.completed) return;
      if (!hasWon) return;
      if (!IsSufficientDifficulty()) return;
      // Reads the death count at the moment GameFinished runs, so end-of-game deaths decide the
      // outcome.
      if (NotEnoughDead()) return;
      if (!WasFastEnough()) return;

      state.amount++;
      state.completed = IsCompleted(state);
    }

    private bool NotEnoughDead() => SO.StateService.Stats.deadVillagers < minDeaths;

    /// <summary>
    /// A maxYear of zero or less disables the year limit; with maxYear 3, a win in year 4 fails.
    /// </summary>
    private bool WasFastEnough() => maxYear <= 0 || SO.CalendarService.Year <= maxYear;

    /// <summary>
    /// Supplies values for indexed placeholders: 0 gives minDeaths, 1 gives maxYear, and any other
    /// index gets null.
    /// </summary>
    public override string GetDynamicText(int index)
    {
      if (index == 0) return minDeaths.ToString();
      if (index == 1) return maxYear.ToString();
      return null;
    }
  }
}
