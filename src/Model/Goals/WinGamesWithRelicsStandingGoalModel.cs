/*
 * Counts won games at sufficient difficulty that end with at least relicsAmount copies of one
 * specific relic still uninvestigated on the map. ShouldCount filters the current relics, and the
 * resulting count feeds both the in-game progress text and the end-of-game check. Meta progress
 * compares stored wins with amount.
 */
using System.Linq;
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Goals
{
  [CreateAssetMenu(menuName = "Rendania/Goals/Win Games With Relics Standing")]
  public class WinGamesWithRelicsStandingGoalModel : GoalModel
  {
    public int amount;
    public RelicModel relic;
    public int relicsAmount;
    /// <summary>
    /// When false, non-event relics are ignored even if they match the configured relic.
    /// </summary>
    public bool allowNonEvents;

    protected override string GetDescriptionInfo =>
      $"{{0}} - required, {{1}} - relic name, {{2}} - relic amount, {{3}} - difficulty";

    protected override string GetDescription() =>
      GetText(description.key, amount, relic.displayName, relicsAmount, GetDifficultyName());

    public override float GetMetaProgress(GoalState state) =>
      (float)state.amount / amount;

    public override string GetMetaProgressText(GoalState state) =>
      $"{state.amount}/{amount}";

    public override string GetGameProgressText(GoalState state)
    {
      if (!IsSufficientDifficulty())
        return GetNAText();
      // Shows the live matching relic count against the per-game threshold.
      return $"{GetGameplayAmount()}/{relicsAmount}";
    }

    public override bool IsCompleted(GoalState state) => state.amount >= amount;

    public override void GameFinished(GoalState state, bool hasWon)
    {
      if (state.completed) return;
      if (!hasWon) return;
      if (!HasEnoughRelics()) return;
      if (!IsSufficientDifficulty()) return;

      state.amount++;
      state.completed = IsCompleted(state);
    }

    private bool HasEnoughRelics() => GetGameplayAmount() >= relicsAmount;

    private int GetGameplayAmount() =>
      SO.BuildingsService.Relics.Values.Count(ShouldCount);

    private bool ShouldCount(Relic r)
    {
      if (!r.model.isGladeEvent && !allowNonEvents)
        return false;
      // Matches by model reference, so only copies of the configured relic count, and only while
      // their investigation is unfinished.
      return r.model == relic && !r.state.investigationFinished;
    }
  }
}
