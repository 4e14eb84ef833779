/*
 * Narration requirement variants, each answering IsRequirementMeet from the current cycle's world
 * state or the persistent meta stats.
 */
using UnityEngine;

namespace Rendania.Model.Narration
{
    public class SealWonThisCycleRequirement : NarrationRequirement
    {
        protected override bool IsRequirementMeet() => WorldStateService.Cycle.sealWon;
    }
    
    public class SealFragmentsOwnedRequirement : NarrationRequirement
    {
        [SerializeField] int minAmount;
        /// <summary>
        /// Inclusive: owning exactly minAmount fragments satisfies it.
        /// </summary>
        protected override bool IsRequirementMeet() => WorldStateService.Cycle.sealFragments >= minAmount;
    }

    public class NoSealCompletedRequirement : NarrationRequirement
    {
        protected override bool IsRequirementMeet() => MetaStateService.Stats.highestWonSeal.IsNone();
    }

    public class SealCompletedRequirement : NarrationRequirement
    {
        [SerializeField] WorldSealModel seal;
        /// <summary>
        /// Compares difficulty indexes, so winning a harder seal also satisfies a requirement for
        /// an easier one. For example, a highest win at index 3 meets a configured seal at index 2.
        /// </summary>
        protected override bool IsRequirementMeet() => MetaStateService.Stats.highestWonSeal.IsNotNone() &&
            Settings.GetWorldSeal(MetaStateService.Stats.highestWonSeal).difficulty.index >= seal.difficulty.index;
    }

    public class SealNotCompletedRequirement : NarrationRequirement
    {
        [SerializeField] WorldSealModel seal;
        /// <summary>
        /// Like the completed check, this is false when no seal has been won at all;
        /// NoSealCompletedRequirement covers that case.
        /// </summary>
        protected override bool IsRequirementMeet() => MetaStateService.Stats.highestWonSeal.IsNotNone() &&
            Settings.GetWorldSeal(MetaStateService.Stats.highestWonSeal).difficulty.index < seal.difficulty.index;
    }
    
    public class MetaLevelRequirement : NarrationRequirement
    {
        [SerializeField] int minLevel;
        
        protected override bool IsRequirementMeet() => MetaStateService.Level.level >= minLevel;
    }
}
