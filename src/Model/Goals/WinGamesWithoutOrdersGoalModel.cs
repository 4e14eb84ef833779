/*
 * Counts won games at sufficient difficulty in which no order was successfully completed, toward a
 * target of amount wins. The in-game text shows completed orders against an allowed count of zero.
 */
using UnityEngine;

namespace Rendania.Model.Goals
{
  [CreateAssetMenu(menuName = "Rendania/Goals/Win Games Without Orders")]
  public class WinGamesWithoutOrdersGoalModel : GoalModel
  {
    public int amount;

    protected override string GetDescriptionInfo =>
      $"{{0}} - required, {{1}} - difficulty";

    protected override string GetDescription() =>
      GetText(description.key, amount, GetDifficultyName());

    public override float GetMetaProgress(GoalState state) =>
      (float)state.amount / amount;

    public override string GetMetaProgressText(GoalState state) =>
      $"{state.amount}/{amount}";

    public override string GetGameProgressText(GoalState state)
    {
      if (!IsSufficientDifficulty())
        return GetNAText();
      // {0} is an interpolation hole holding the constant zero, so the text reads like "2/0":
      // completed orders over the zero allowed.
      return $"{GetGameplayAmount()}/{0}";
    }

    public override bool IsCompleted(GoalState state) => state.amount >= amount;

    public override void GameFinished(GoalState state, bool hasWon)
    {
      // Difficulty is checked first here, but since every check just returns, the order does not
      // change the outcome.
      if (!IsSufficientDifficulty()) return;
      if (state.completed) return;
      if (!hasWon) return;
      if (HasAnyOrderFinished()) return;

      state.amount++;
      state.completed = IsCompleted(state);
    }

    /// <summary>
    /// A single successful order is enough to disqualify the game.
    /// </summary>
    private bool HasAnyOrderFinished() => GetGameplayAmount() > 0;

    private int GetGameplayAmount() =>
      SO.OrdersService.CountSuccessfullyCompletedOrders();
  }
}
