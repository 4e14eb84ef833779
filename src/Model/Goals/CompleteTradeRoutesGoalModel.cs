/*
 * Tracks collected trade routes whose price is at least minAmberValue amber. Progress is banked
 * only in GameFinished, which adds the number of qualifying routes from the current game's stats,
 * and can be limited to won games through hasToWin. During play, the progress text shows the
 * banked total plus the live count without changing state. With inOneGame set, an unfinished goal
 * loses all progress after each game.
 */
using Rendania.Model.State;
using System.Linq;
using UnityEngine;

namespace Rendania.Model.Goals
{
  [CreateAssetMenu(menuName = "Rendania/Goals/Complete Trade Routes")]
  public class CompleteTradeRoutesGoalModel : GoalModel
  {
    public int amount;
    public bool inOneGame;
    public int minAmberValue;
    public bool hasToWin;

    protected override string GetDescriptionInfo => "{0} - required, {1} - difficulty, {2} - min amber";

    protected override string GetDescription()
    {
      return GetText(
          description.key,
          amount,
          GetDifficultyName(),
          minAmberValue
      );
    }

    public override float GetMetaProgress(GoalState state)
    {
      return (float)state.amount / amount;
    }

    public override string GetGameProgressText(GoalState state)
    {
      if (!IsSufficientDifficulty())
        return GetNAText();

      return $"{state.amount + GetGameplayAmount()}/{amount}";
    }

    public override string GetMetaProgressText(GoalState state)
    {
      return $"{state.amount}/{amount}";
    }

    public override bool IsCompleted(GoalState state)
    {
      return state.amount >= amount;
    }

    public override void GameFinished(GoalState state, bool hasWon)
    {
      if (!IsSufficientDifficulty())
        return;

      // Progress is added before the reset check, so a game that reaches the target sets completed
      // first and escapes the reset; for example, with amount 5 and 5 qualifying routes the goal
      // completes and keeps its progress.
      if (!hasToWin || hasWon)
        AddProgress(state);
      if (!state.completed && inOneGame)
        ResetProgress(state);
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
      return SO.StateService.Stats.tradeRoutesCollected.Count(tr => tr.price >= minAmberValue);
    }
  }

}
