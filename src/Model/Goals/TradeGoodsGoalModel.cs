/*
 * Accumulates the amber value of traded goods. The value is banked at the end of each game from
 * the run's stats, whether the game was won or lost, but only for runs at or above the minimum
 * difficulty. During play, the progress text adds the live value to the banked total without
 * changing state.
 */
using UnityEngine;

namespace Rendania.Model.Goals
{
  [CreateAssetMenu(menuName = "Rendania/Goals/Trade Goods")]
  public class TradeGoodsGoalModel : GoalModel
  {
    public int valueInAmbers;

    protected override string GetDescriptionInfo => "{0} - required, {1} - difficulty";

    protected override string GetDescription()
    {
      return GetText(
          description.key,
          valueInAmbers,
          GetDifficultyName()
      );
    }

    public override float GetMetaProgress(GoalState state)
    {
      return (float)state.amount / valueInAmbers;
    }

    public override string GetMetaProgressText(GoalState state)
    {
      return $"{state.amount}/{valueInAmbers}";
    }

    public override string GetGameProgressText(GoalState state)
    {
      if (!IsSufficientDifficulty())
        return GetNAText();

      return $"{state.amount + GetGameplayAmount()}/{valueInAmbers}";
    }

    public override bool IsCompleted(GoalState state)
    {
      return state.amount >= valueInAmbers;
    }

    public override void GameFinished(GoalState state, bool hasWon)
    {
      if (!IsSufficientDifficulty())
        return;

      // Unlike the count goals, there is no completed guard here, so value keeps being added after
      // the target is reached.
      state.amount += GetGameplayAmount();
      state.completed = IsCompleted(state);
    }

    private int GetGameplayAmount()
    {
      // The stat is a float and is rounded once per game, so 12.6 banks as 13.
      return Mathf.RoundToInt(SO.StateService.Stats.tradeValueInAmbers);
    }
  }

}
