/*
 * Counts discovered glades whose danger level is switched on through the regular, dangerous and
 * forbidden flags. The game calls GladeDiscovered once per glade, and each qualifying glade adds
 * one to the saved counter until amount is reached. GameFinished changes nothing, so progress
 * carries over between games.
 */
using Rendania.Buildings;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Model.Goals
{
  [CreateAssetMenu(menuName = "Rendania/Goals/Glade Discovery")]
  public class GladeDiscoveryGoalModel : GoalModel
  {
    [SerializeField]
    private int amount;
    [SerializeField]
    private bool regular, dangerous, forbidden;

    protected override string GetDescriptionInfo => "{0} - required, {1} - difficulty";

    protected override string GetDescription()
    {
      return GetText(
          description.key,
          amount,
          GetDifficultyName()
      );
    }

    public override float GetMetaProgress(GoalState state)
    {
      return (float)state.amount / amount;
    }

    public override string GetMetaProgressText(GoalState state)
    {
      return $"{state.amount}/{amount}";
    }

    public override bool IsCompleted(GoalState state)
    {
      return state.amount >= amount;
    }

    public void GladeDiscovered(GoalState state, State.GladeState glade)
    {
      if (state.completed)
        return;

      if (!IsSufficientDifficulty())
        return;

      // The danger level is looked up from the glade state through the glades service; the goal
      // does not store it.
      if (!IsCorrectDangerLevel(SO.GladesService.GetDangerLevel(glade)))
        return;

      state.amount++;
      state.completed = IsCompleted(state);
    }

    private bool IsCorrectDangerLevel(DangerLevel level)
    {
      // Each flag lets in exactly its own level, so with all three flags off no glade ever counts.
      if (level == DangerLevel.Regular && regular)
        return true;
      if (level == DangerLevel.Dangerous && dangerous)
        return true;
      if (level == DangerLevel.Forbidden && forbidden)
        return true;

      return false;
    }

    public override void GameFinished(GoalState state, bool hasWon)
    {
    }
  }

}
