/*
 * Completes when the profile has ever won an ironman run and the highest seal ever won is at least
 * as hard as the last configured world seal. The goal keeps no counter: progress reads zero with
 * N/A text, and completion is checked only after won games.
 */
using Rendania.Services;
using System.Linq;
using UnityEngine;

namespace Rendania.Model.Goals
{
  [CreateAssetMenu(menuName = "Rendania/Goals/Finish Ironman Goal Model")]
  public class FinishIronmanGoalModel : GoalModel
  {
    protected override string GetDescriptionInfo => "N/A";

    protected override string GetDescription()
    {
      return description.Text;
    }

    public override float GetMetaProgress(GoalState state)
    {
      return 0;
    }

    public override string GetMetaProgressText(GoalState state)
    {
      return GetNAText();
    }

    public override bool IsCompleted(GoalState state)
    {
      return SO.ProfilesService.EverWonIronman() && HasWonLastSeal();
    }

    private bool HasWonLastSeal()
    {
      // If no seal has been won yet there is nothing to compare, so the goal stays incomplete.
      if (SO.MetaStateService.Stats.highestWonSeal.IsNone())
        return false;

      return SO.Settings.GetWorldSeal(SO.MetaStateService.Stats.highestWonSeal).difficulty.index
        >= SO.Settings.worldSeals.Last().difficulty.index;
    }

    public override void GameFinished(GoalState state, bool hasWon)
    {
      if (state.completed || !hasWon)
        return;

      state.completed = IsCompleted(state);
    }
  }

}
