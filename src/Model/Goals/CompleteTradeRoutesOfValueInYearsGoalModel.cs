/*
 * Accumulates the total amber price of collected trade routes, but a game counts only if it ends
 * no later than year maxYear. Live progress text adds the current game's stats to the banked
 * total. State is written only in GameFinished, which can require a win. With inOneGame set,
 * unfinished progress is wiped after each game. GetDynamicText returns the target as text argument
 * 0 and the year limit as argument 1.
 */
using Rendania.Model.State;
using Rendania.Services;
using System.Linq;
using UnityEngine;

namespace Rendania.Model.Goals
{
  [CreateAssetMenu(menuName = "Rendania/Goals/Complete Trade Routes Of Value In Years")]
  public class CompleteTradeRoutesOfValueInYearsGoalModel : GoalModel
  {
    public int maxYear;
    public int amberTotalValue;
    public bool inOneGame;
    public bool hasToWin;

    protected override string GetDescriptionInfo => "{0} - amber required, {1} - difficulty, {2} - years";

    protected override string GetDescription()
    {
      return GetText(
          description.key,
          amberTotalValue,
          GetDifficultyName(),
          maxYear
      );
    }

    public override float GetMetaProgress(GoalState state)
    {
      return (float)state.amount / amberTotalValue;
    }

    public override string GetGameProgressText(GoalState state)
    {
      if (!IsSufficientDifficulty())
        return GetNAText();

      return $"{state.amount + GetGameplayAmount()}/{amberTotalValue}";
    }

    public override string GetMetaProgressText(GoalState state)
    {
      return $"{state.amount}/{amberTotalValue}";
    }

    public override bool IsCompleted(GoalState state)
    {
      return state.amount >= amberTotalValue;
    }

    public override void GameFinished(GoalState state, bool hasWon)
    {
      if (!IsSufficientDifficulty())
        return;

      // Both conditions must hold. For example, with maxYear 8 a win in year 9 adds nothing, and
      // with inOneGame set the total then falls back to zero.
      if ((!hasToWin || hasWon) && WasFastEnough())
        AddProgress(state);
      if (!state.completed && inOneGame)
        ResetProgress(state);
    }

    private bool WasFastEnough()
    {
      return SO.CalendarService.Year <= maxYear;
    }

    private void ResetProgress(GoalState state)
    {
      state.amount = 0;
    }

    private void AddProgress(GoalState state)
    {
      state.amount += GetGameplayAmount();
      state.completed = IsCompleted(state);
    }

    private int GetGameplayAmount()
    {
      // Adds up the price of every collected route; no minimum value filter applies here.
      return SO.StateService.Stats.tradeRoutesCollected.Sum(tr => tr.price);
    }

    public override string GetDynamicText(int index)
    {
      if (index == 0)
        return amberTotalValue.ToString();
      if (index == 1)
        return maxYear.ToString();

      return null;
    }
  }

}
