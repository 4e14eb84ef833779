/*
 * Asset of season lengths, rewards and seasonal effect lists. Through IValidable it also checks
 * itself for effects that appear more than once.
 */
using Rendania.Buildings;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rendania.Model.Configs
{
    [CreateAssetMenu(menuName = "Rendania/Configs/Seasons")]
    public class SeasonsConfig : SO, IValidable
    {
        public float DrizzleTime = 60f;
        public float ClearanceTime = 60f;
        public float StormTime = 20f;
        public GoodRef seasonRewardsDeclineGood;
        [AllowedNull]
        public ResolveEffectModel newYearEffect;
        public List<SeasonRewardModel> SeasonRewards;
        public SimpleSeasonalEffectModel[] simpleStaticEffects;
        public SimpleSeasonalEffectModel[] simpleEffects;
        public ConditionalSeasonalEffectModel[] conditionalEffects;

        List<string> IValidable.GetProblems()
        {
            List<string> problems = new List<string>();
            // Static and regular simple effects are checked as one combined list. An effect placed
            // once in each array is therefore reported as added 2 times in simple effects.
            foreach (var problem in simpleStaticEffects.Concat(simpleEffects).GroupBy(se => se).Where(l => l.Count() > 1).ToDictionary(x => x.Key, y => y.Count()))
            {
                problems.Add($"{problem.Key.Name} is added {problem.Value} times in simple effects");
            }

            foreach (var problem in conditionalEffects.GroupBy(se => se).Where(l => l.Count() > 1).ToDictionary(x => x.Key, y => y.Count()))
            {
                problems.Add($"{problem.Key.Name} is added {problem.Value} times in conditional effects");
            }

            return problems;
        }

        /// <summary>
        /// Distinct runs on each array on its own and leaves simpleStaticEffects untouched. An
        /// effect shared between simpleStaticEffects and simpleEffects is not removed here and
        /// still appears in GetProblems afterwards.
        /// </summary>
        private void RemoveDuplicates()
        {
            simpleEffects = simpleEffects.Distinct().ToArray();
            conditionalEffects = conditionalEffects.Distinct().ToArray();
            RegisterForUndo(this, "Duplicates removal");
        }
    }
}
