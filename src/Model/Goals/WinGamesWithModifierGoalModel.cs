/*
 * Counts won games at sufficient difficulty played with a given modifier's effect active, toward a
 * target of amount wins. Each qualifying win increments the stored count and re-evaluates
 * completion.
 */
using UnityEngine;

namespace Rendania.Model.Goals
{
  [CreateAssetMenu(menuName = "Rendania/Goals/Win Games With Modifier")]
  public class WinGamesWithModifierGoalModel : GoalModel
  {
    public int amount;
    public ModifierModel modifier;

    protected override string GetDescriptionInfo =>
      $"{{0}} - required, {{1}} - modifier, {{2}} - difficulty";

    /// <summary>
    /// The modifier's effect supplies the display name shown as placeholder 1.
    /// </summary>
    protected override string GetDescription() =>
      GetText(description.key, amount, modifier.effect.DisplayName, GetDifficultyName());

    public override float GetMetaProgress(GoalState state) =>
      (float)state.amount / amount;

    public override string GetMetaProgressText(GoalState state) =>
      $"{state.amount}/{amount}";

    public override bool IsCompleted(GoalState state) => state.amount >= amount;

    public override void GameFinished(GoalState state, bool hasWon)
    {
      // Once completed, later games leave the count unchanged.
      if (state.completed) return;
      if (!hasWon) return;
      if (!FinishedGameWithModifier()) return;
      if (!IsSufficientDifficulty()) return;

      state.amount++;
      state.completed = IsCompleted(state);
    }

    /// <summary>
    /// The effect qualifies if its name appears in either the early or the late effect list of the
    /// game's conditions, so a modifier in either phase counts.
    /// </summary>
    private bool FinishedGameWithModifier() =>
      SO.StateService.Conditions.earlyEffects.Contains(modifier.effect.Name)
      || SO.StateService.Conditions.lateEffects.Contains(modifier.effect.Name);
  }
}
