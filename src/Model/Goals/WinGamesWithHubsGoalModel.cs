/*
 * Completes after one won game at sufficient difficulty that ends with at least amount hearths at
 * or above a given hub tier. When maxYear is positive, that win must also come no later than that
 * year. Here amount is the number of hubs per game, not a count of games, so meta progress uses a
 * fixed denominator of one. IsUnlocked ties availability to the number of hub tiers unlocked in
 * meta progression.
 */
using System;
using System.Linq;
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Goals
{
  [CreateAssetMenu(menuName = "Rendania/Goals/Win Games With Hubs")]
  public class WinGamesWithHubsGoalModel : GoalModel
  {
    public int maxYear;
    public int amount;
    public HubTier tier;

    protected override string GetDescriptionInfo =>
      $"{{0}} - required, {{1}} - tier display name, {{2}} - difficulty, {{3}} - max year";

    protected override string GetDescription() =>
      GetText(description.key, amount, tier.displayName, GetDifficultyName(), maxYear);

    public override float GetMetaProgress(GoalState state) =>
      state.amount / 1f;

    public override string GetMetaProgressText(GoalState state) =>
      $"{state.amount}/1";

    public override string GetGameProgressText(GoalState state)
    {
      if (!IsSufficientDifficulty())
        return GetNAText();
      // Shows qualifying hearths against the required hub count for this game.
      return $"{GetGameplayAmount()}/{amount}";
    }

    public override bool IsCompleted(GoalState state) => state.amount >= 1;

    public override void GameFinished(GoalState state, bool hasWon)
    {
      if (state.completed) return;
      if (!hasWon) return;
      if (!HasEnoughHubs()) return;
      if (!WasFastEnough()) return;
      if (!IsSufficientDifficulty()) return;

      state.amount++;
      state.completed = IsCompleted(state);
    }

    private bool HasEnoughHubs() => GetGameplayAmount() >= amount;

    /// <summary>
    /// A hearth qualifies when its hubIndex is at or above the tier's position in the settings' hub
    /// tier array; Array.IndexOf returns -1 when the tier is not in that array.
    /// </summary>
    private int GetGameplayAmount() =>
      SO.BuildingsService.Hearths.Values
       .Count(h => h.state.hubIndex >= Array.IndexOf(SO.Settings.hubsTiers, tier));

    /// <summary>
    /// A maxYear of zero or less disables the year limit.
    /// </summary>
    private bool WasFastEnough() => maxYear <= 0 || SO.CalendarService.Year <= maxYear;

    /// <summary>
    /// Placeholders: 0 gives the hub count, 1 the tier name text, 2 maxYear, and any other index
    /// gets null.
    /// </summary>
    public override string GetDynamicText(int index)
    {
      if (index == 0) return amount.ToString();
      if (index == 1) return tier.displayName.Text;
      if (index == 2) return maxYear.ToString();
      return null;
    }

    /// <summary>
    /// The comparison is strict, so a tier with index 1 needs unlockedHubs of at least 2.
    /// </summary>
    public override bool IsUnlocked() =>
      SO.MetaStateService.Perks.unlockedHubs > tier.index;
  }
}
