/*
 * Counts won games at sufficient difficulty that end with at least good.amount of one good in
 * storage. When maxYear is positive, the win must also come no later than that year.
 * GetGameplayAmount reads the stored quantity and drives both the in-game progress text and the
 * end-of-game check, while meta progress compares stored wins with amount.
 */
using UnityEngine;

namespace Rendania.Model.Goals
{
  [CreateAssetMenu(menuName = "Rendania/Goals/Win Games With Goods")]
  public class WinGamesWithGoodsGoalModel : GoalModel
  {
    public int maxYear;
    public int amount;
    /// <summary>
    /// Holds both which good is needed and how much of it, good.amount, for each game.
    /// </summary>
    public GoodRef good;

    protected override string GetDescriptionInfo =>
      $"{{0}} - required, {{1}} - good name, {{2}} - good amount, {{3}} - difficulty, {{4}} - max year";

    protected override string GetDescription() =>
      GetText(description.key, amount, good.DisplayName, good.amount,
        GetDifficultyName(), maxYear);

    public override float GetMetaProgress(GoalState state) =>
      (float)state.amount / amount;

    public override string GetMetaProgressText(GoalState state) =>
      $"{state.amount}/{amount}";

    public override string GetGameProgressText(GoalState state)
    {
      if (!IsSufficientDifficulty())
        return GetNAText();
      // Shows the live stored quantity against the per-game requirement, not the number of won
      // games.
      return $"{GetGameplayAmount()}/{good.amount}";
    }

    public override bool IsCompleted(GoalState state) => state.amount >= amount;

    public override void GameFinished(GoalState state, bool hasWon)
    {
      if (state.completed) return;
      if (!hasWon) return;
      if (!HasEnoughGoods()) return;
      if (!WasFastEnough()) return;
      if (!IsSufficientDifficulty()) return;

      state.amount++;
      state.completed = IsCompleted(state);
    }

    private bool HasEnoughGoods() => GetGameplayAmount() >= good.amount;

    /// <summary>
    /// Reads the amount from the storage returned by GetStorage, looking the good up by its name.
    /// </summary>
    private int GetGameplayAmount() =>
      SO.StorageService.GetStorage().GetAmount(good.Name);

    /// <summary>
    /// A maxYear of zero or less disables the limit; with maxYear 5, a win in year 5 still counts.
    /// </summary>
    private bool WasFastEnough() => maxYear <= 0 || SO.CalendarService.Year <= maxYear;

    /// <summary>
    /// Placeholder 0 becomes the needed quantity followed by the good's name with icon, 1 becomes
    /// maxYear, and any other index gets null.
    /// </summary>
    public override string GetDynamicText(int index)
    {
      if (index == 0)
        return $"{good.amount} {good.GetNameWithIcon()}";
      if (index == 1)
        return maxYear.ToString();
      return null;
    }
  }
}
