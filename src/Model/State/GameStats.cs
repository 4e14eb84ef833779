/*
 * Accumulates run statistics as public counters, totals and per-key tallies, each starting at zero
 * or empty, to be serialized with the game state. The three small classes are entries for the
 * stats lists: a resolved relic with its chosen decision index and time, a discovered glade's
 * danger level and time, and a collected trade route's price.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sirenix.Serialization;

namespace Rendania.Model.State {
  public class GameStats {
    public float goodsSoldInAmbers;
    public float tradeValueInAmbers;
    public float maxReputationPenalty;
    public float rawSacrificingTime;
    public float multipliedSacrificingTime;
    public int deadVillagers;
    public int leftVillagers;
    public int resourcesRemoved;
    public int depositsRemoved;
    public int depositsChargesUsed;
    public int tradeRoutesStarted;
    public int cystsSpawned;
    public int cystsRemoved;
    public int cystsBurned;
    public int wildcardsGained;
    public int buildingsMovedAmount;
    public int hearthCorruptedAmount;
    public int institutionsBuildAmount;
    public int maxHubLevel;
    public List<string> cornerstonesPicked = new();
    public List<string> altarCornerstonesPicked = new();
    public List<RelicResolvedState> relicsResolved = new();
    public List<GladeDiscoveredState> gladesDiscovered = new();
    public List<StartedTradeRouteState> tradeRoutesCollected = new();
    /// <summary>
    /// Per-name tallies; reading a key that was never added throws through the indexer, so lookups
    /// need TryGetValue or a ContainsKey check.
    /// </summary>
    public Dictionary<string, int> producedGoods = new();
    public Dictionary<string, int> producedCycles = new();
    public Dictionary<string, int> satisfiedNeeds = new();
    public Dictionary<string, int> waterUsed = new();
  }

  public class RelicResolvedState {
    public string model;
    public int decisionIndex;
    public float time;
  }

  public class GladeDiscoveredState {
    public Buildings.DangerLevel level;
    public float time;
  }

  public class StartedTradeRouteState {
    public int price;
  }
}
