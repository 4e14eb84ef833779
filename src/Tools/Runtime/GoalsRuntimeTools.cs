/*
 * Marks goals as done and grants their rewards without playing them.
 */
using Rendania.Model.Meta;
using Rendania.Services;
using JetBrains.Annotations;
using QFSW.QC;

namespace Rendania.Tools.Runtime
{
    public class GoalsRuntimeTools : Serviceable
    {
        [Command("goals.unlockall")]
        public static void UnlockAll()
        {
            foreach (var goalState in MetaStateService.Goals.goals)
            {
                // Goals that are already rewarded are skipped, so their rewards are never consumed
                // twice.
                if (goalState.rewarded)
                {
                    continue;
                }

                // All three flags are set before the rewards are consumed.
                goalState.completed = true;
                goalState.rewarded = true;
                goalState.shown = true;

                foreach (var reward in Settings.GetGoal(goalState.model).rewards)
                {
                    // Experience rewards are not granted; every other reward type is consumed.
                    if (reward is ExpMetaRewardModel)
                    {
                        continue;
                    }

                    reward.Consume();
                }
            }
        }
    }
}
