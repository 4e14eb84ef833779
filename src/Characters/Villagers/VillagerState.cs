/*
 * Serializable per-villager data: identity, work and loss flags, needs timing, perk modifiers,
 * active resolve effects and the needs brain phase, so a villager can be saved and later restored
 * mid-cycle.
 */
namespace Rendania.Characters.Villagers
{
  using Newtonsoft.Json;
  using System.Collections.Generic;
  using UnityEngine;

  [System.Serializable]
  public class VillagerState : ActorState
  {
    public string name;
    public bool isMale;
    public int house;
    public bool isLeaving;
    public bool shouldLeave;
    public VillagerLossType lossType;
    public string lossReasonKey;
    public bool isWorking;
    public string race;
    public int lastWorkId;
    public bool inWorkplaceTransition;
    public int resolveTicks;
    /// <summary>
    /// Game time of the last completed needs cycle; FeelsAnyNeed compares the current time against
    /// this value plus the interval.
    /// </summary>
    public float lastNeedsFulfillment;
    public float nextIdleMove = 5f;
    public int workplaceIndex = -1;

    public VillagerPerksState perks = new VillagerPerksState();
    /// <summary>
    /// Keyed by resolve effect Name; IsFulfilled checks whether a need's effect is present here.
    /// </summary>
    public Dictionary<string, VillagerResolveEffectState> resolveEffects = new Dictionary<string, VillagerResolveEffectState>();
    /// <summary>
    /// Keyed by need category Name; the count moves only when a need's effect switches on or off.
    /// </summary>
    public Dictionary<string, int> fulfilledNeeds = new Dictionary<string, int>();

    // VillagerNeedsBrain state
    public VillagerNeedsBrain.NeedPhase needPhase;
  }

  public class VillagerPerksState
  {
    /// <summary>
    /// The chance fields start at 0, and perks add and subtract their values.
    /// </summary>
    public float chanceForExtraProduction;
    public float chanceForNoProduction;
    public float chanceForExtraConsumption;
    public float bonusRelicsWorkingTimeRate;
    public List<string> workplacePerks = new List<string>();
    public List<string> workplaceGlobalPerks = new List<string>();
    public List<string> workplaceBuildingsPerks = new List<string>();
    public List<string> weatherPerks = new List<string>();
    public List<string> needsPerks = new List<string>();
    public List<string> otherPerks = new List<string>();
    public Dictionary<string, float> professionsExtraProductionChances = new Dictionary<string, float>();
    /// <summary>
    /// These rates start at 1, and perks shift them additively, e.g. one .1 break-time perk makes
    /// the break-time rate 1.1.
    /// </summary>
    public float speedFactor = 1f;
    public float bonusBreakTimeRate = 1f;
    public float needsIntervalRate = 1f;
    /// <summary>
    /// One entry per applied dynamic perk, including duplicates.
    /// </summary>
    public List<VillagerDynamicPerkState> dynamicPerks = new List<VillagerDynamicPerkState>();
  }

  public class VillagerDynamicPerkState
  {
    /// <summary>
    /// Holds the perk asset's Name, which is how RemoveFromDynamicPerks finds the entry.
    /// </summary>
    public string model;
    public float lastUpdate;
  }

  public class VillagerResolveEffectState
  {
    /// <summary>
    /// Starts at 1, so a new effect counts its base resolve once.
    /// </summary>
    public int ticks = 1;
    public int baseResolve;

    /// <summary>
    /// Private parameterless constructor for JSON deserialization only; code creates instances with
    /// a base resolve.
    /// </summary>
    [JsonConstructor]
    private VillagerResolveEffectState() { }

    public VillagerResolveEffectState(int baseResolve)
    {
      this.baseResolve = baseResolve;
    }

    /// <summary>
    /// E.g. baseResolve 3 with ticks 2 gives 6.
    /// </summary>
    public int Resolve => baseResolve * ticks;
  }
}
