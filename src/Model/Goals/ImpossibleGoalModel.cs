/*
 * A goal that never completes: IsCompleted always returns false, progress shows zero and N/A, game
 * end does nothing, and the description is the unformatted localized text.
 */
using UnityEngine;

namespace Rendania.Model.Goals
{
  [CreateAssetMenu(menuName = "Rendania/Goals/Impossible Goal Model")]
  public class ImpossibleGoalModel : GoalModel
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
      return false;
    }

    public override void GameFinished(GoalState state, bool hasWon)
    {

    }
  }

}
