/*
 * Counts won games at sufficient difficulty that end with at least relicsAmount dangerous relics
 * still uninvestigated on the map. ShouldCount filters the current relics and GetGameplayAmount
 * counts them. Both the in-game progress text and the end-of-game check use that count.
 */
using System.Linq;
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Model.Goals
{
  [CreateAssetMenu(menuName = "Rendania/Goals/Win Games With Dangerous Relics Standing")]
  public class WinGamesWithDangerousRelicsStandingGoalModel : GoalModel
  {
    public int amount;
    public int relicsAmount;
    /// <summary>
    /// When false, only relics flagged as glade events can count.
    /// </summary>
    public bool allowNonEvents;

    protected override string GetDescriptionInfo =>
      $"{{0}} - required, {{1}} - relics amount, {{2}} - difficulty";

    protected override string GetDescription() =>
      GetText(description.key, amount, relicsAmount, GetDifficultyName());

    public override float GetMetaProgress(GoalState state) =>
      (float)state.amount / amount;

    public override string GetMetaProgressText(GoalState state) =>
      $"{state.amount}/{amount}";

    public override string GetGameProgressText(GoalState state)
    {
      if (!IsSufficientDifficulty())
        return GetNAText();
      // Shows the live relic count against the per-game threshold, not the number of won games.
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

    /// <summary>
    /// Non-event relics are skipped unless allowNonEvents is set.
    /// </summary>
    private bool ShouldCount(Relic r)
    {
      if (!r.model.isGladeEvent && !allowNonEvents)
        return false;
      // A relic counts while it is dangerous and its investigation is unfinished, so finishing an
      // investigation removes it from the tally.
      return r.model.IsDangerous && !r.state.investigationFinished;
    }
  }
}
