/*
 * Defines the saved gameplay state: seasons and cornerstone picks, reputation rewards, newcomers,
 * objectives, orders, altar charges, trade, trends, seasonal effects, blight, hostility and seal
 * data. Most classes are plain fields. ReputationPickState and NewcomersState expose IPickState
 * members marked JsonIgnore, so those members are computed from fields and never saved.
 * Hostility-keyed dictionaries are written by DictionaryConverter as key/value pair arrays and
 * rebuilt with HostilitySourceComparer after loading.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rendania.Model.Meta;
using Rendania.Buildings;

namespace Rendania.Model.State {
  public class ReputationRewardsState {
    public bool initialReputationPicksGranted;
    public int lastGrantedReputationReward;
    public int lastGrantedPenaltyLowering;
    public int currentRerolls;
    public int wildPicksLeft;
    public Vector2Int currentRange = Constants.Vector2IntNone;
    public List<string> currentRangeUsedSets = new();
    public string currentSet;
    public List<string> pickedSets = new();
    public ReputationPickState currentPick;
  }

  public class ReputationPickState : IPickState {
    public bool isWild;
    public int id;
    public List<ReputationReward> options;

    /// <summary>
    /// IPickState members are derived from fields and excluded from saves. OptionsAmount reads
    /// options.Count, so options must be assigned before it is used, and Type reports Building for
    /// reputation picks.
    /// </summary>
    [JsonIgnore]
    public int Id => id;

    [JsonIgnore]
    public int OptionsAmount => options.Count;

    [JsonIgnore]
    public PickStateType Type => PickStateType.Building;
  }

  public class ReputationReward {
    public string building;
    public string set;
  }

  public class GameplayState {
    public int year;
    public Season season;
    public SeasonQuarter quarter;
    public float lastSeasonChange;
    public float lastNewcomers;
    public bool finishedTutorial;
    public int cornerstonesRerollsLeft;
    public GameDate lastCornerstonePickDate;
    public List<RewardPickState> currentCornerstonePicks = new();
  }

  public class NewcomersState : IPickState {
    public int id;
    public float lastNewcomers;
    public float travelProgress;
    public int currentNewcomersSeed;
    public List<NewcomersGroup> current;

    /// <summary>
    /// Same IPickState pattern as ReputationPickState: OptionsAmount counts the current groups, so
    /// current must be non-null, and Type reports Newcomers.
    /// </summary>
    [JsonIgnore]
    public int Id => id;

    [JsonIgnore]
    public int OptionsAmount => current.Count;

    [JsonIgnore]
    public PickStateType Type => PickStateType.Newcomers;
  }

  public class NewcomersGroup {
    public Dictionary<string, int> races = new();
    public List<Good> goods = new();

    /// <summary>
    /// Adds amount to the tally for the race's Name, creating the entry at 0 first. A zero amount
    /// returns before anything is touched, so no zero entry is ever created. Example: on an empty
    /// group, Add(race, 2) leaves races[race.Name] at 2, and a following Add(race) makes it 3.
    /// </summary>
    public void Add(RaceModel race, int amount = 1) {
      if (amount == 0) {
        return;
      }
      if (!races.ContainsKey(race.Name)) {
        races.Add(race.Name, 0);
      }
      races[race.Name] += amount;
    }
  }

  public class GameObjectivesState {
    public bool finished;
    public float reputation;
    public float reputationPenalty;
    public float reputationPenaltyRate = 1f;
    public float gracePeriodLeft;
    public bool hasWon;
    public bool hasLost;
    /// <summary>
    /// Four slots are allocated up front; a loaded save replaces the array with whatever length the
    /// JSON holds.
    /// </summary>
    public float[] reputationSources = new float[4];
  }

  public class OrdersState {
    public List<Orders.OrderState> currentOrders;
  }

  public class AltarChargesState {
    public bool villagersAllowed = true;
    public List<string> allowedCurrency;
    public List<string> allowedRaces;
    public int lastPickedCharge = -1;
    public List<string> currentPick;
  }

  public class TradeState {
    public List<string> assaultedTraders = new();
    public List<RouteState> routes = new();
    public List<TraderVisitState> extraVisits = new();
    public float lastDeparture;
    public int forceArrivalUsages;
    public string lastTrader;
    public int progressOffset;
    public TraderVisitState visit;
    public int unseenCompletedTradeRoutes;
    public List<TradeTownState> tradeTowns;
  }

  public class TradeTownState {
    public int distance;
    public string townName;
    public bool hasStaticName;
    public string biome;
    public string faction;
    public int bonusRoutes;
    public int standingLevel;
    public bool isMaxStanding;
    public int currentStandingValue;
    public int valueForLevelUp;
    public List<TownOfferState> offers = new();
  }

  public class TownOfferState {
    public string townName;
    public bool hasStaticName;
    public Good good;
    public int amount = 1;
    public int fuel;
    public int price;
    public float travelTime;
    public bool accpeted;
  }

  public class RouteState {
    public string townName;
    public bool hasStaticName;
    public Good good;
    public Good fuel;
    public Good price;
    public float travelTime;
    public float startTime;
    public float progress;
  }

  public class TraderVisitState {
    public float travelStartTime;
    public float travelRawDuration;
    public float travelProgress;
    public bool forced;
    public float arrivalTime;
    public int sourceId;
    public bool isExtra;
    public bool indicatorDismissed;
    public string trader;
    public Good[] goods;
    public Dictionary<string, bool> effects;
  }

  public class ResolveEffectState {
    public int stacks = 1;
  }

  public class PerkState {
    public string name;
    public bool hidden;
    public int stacks = 1;
  }

  public class TrendsState {
    public int totalTicks;
    public int indexPointer;
    public float lastUpdate;
    public Dictionary<string, int[]> goodsTrends = new();
    public Dictionary<string, int[]> goodsCategoriesTrends = new();
    public int[] trackedGoodsTrend;
  }

  public class SeasonalEffectsState {
    public Dictionary<string, SeasonalEffectState> effects = new();
    public List<string>[] scheduledToRemove;
  }

  public class TwitchGameState {
    public List<string> activeEffects = new();
  }

  public class SeasonalEffectState {
    public string model;
    public Season season;
    public int minHostility;
    public bool isPositive;
    public SeasonEffectType type;
    public int stacks;
    public float progress;
    public bool isActive;

    /// <summary>
    /// Private parameterless constructor marked JsonConstructor so Newtonsoft.Json can create the
    /// object and then fill its fields from the save; code outside the class must use the public
    /// constructor.
    /// </summary>
    [JsonConstructor]
    SeasonalEffectState() { }

    /// <summary>
    /// Sets the five identifying fields; stacks and progress start at 0 and isActive at false.
    /// </summary>
    public SeasonalEffectState(string model, Season season, int minHostility, bool isPositive, SeasonEffectType type) {
      this.model = model;
      this.season = season;
      this.minHostility = minHostility;
      this.isPositive = isPositive;
      this.type = type;
    }
  }

  public class BlightActivationState {
    public List<string> activationOwners = new();
    public bool active;
    public float lastActivationTime;
  }

  public class HostilityState {
    public int level;
    public int points;
    [JsonConverter(typeof(DictionaryConverter<HostilitySource, HostilitySourceState>))]
    public Dictionary<HostilitySource, HostilitySourceState> sources;

    /// <summary>
    /// Re-keys sources with HostilitySourceComparer after loading, because DictionaryConverter
    /// returns a dictionary that uses the default comparer; a null sources is left null.
    /// </summary>
    [OnDeserialized]
    void OnDeserialized(System.Runtime.Serialization.StreamingContext context) {
      if (sources == null) {
        return;
      }
      sources = sources.ToDictionary(p => p.Key, p => p.Value, new HostilitySourceComparer());
    }
  }

  public class HostilitySourceState {
    public int points;
    public int sourceAmount;
  }

  /// <summary>
  /// Compares HostilitySource keys with == and uses their integer value as the hash, so equal keys
  /// always produce the same hash.
  /// </summary>
  public struct HostilitySourceComparer : IEqualityComparer<HostilitySource> {
    public bool Equals(HostilitySource x, HostilitySource y) => x == y;

    public int GetHashCode(HostilitySource obj) => (int)obj;
  }

  public class TimedGoodsEffectState {
    public string model;
    public float nextTick;
  }

  public class SealGameState {
    public List<string> usedEffects = new();
    public string nextEffect;
    public string currentEffect;
  }

  /// <summary>
  /// Serializes Dictionary&lt;TKey, TVal&gt; as a JSON array of key/value pairs instead of a JSON
  /// object. CanConvert matches only that exact dictionary type.
  /// </summary>
  public class DictionaryConverter<TKey, TVal> : JsonConverter {
    public override bool CanConvert(System.Type objectType) => objectType == typeof(Dictionary<TKey, TVal>);

    public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue,
      JsonSerializer serializer) {
      // Loads the whole token and converts it to a pair list; a token that converts to null
      // returns existingValue unchanged. ToDictionary throws if the list holds the same key twice,
      // and the result uses the default key comparer.
      var list = JToken.Load(reader).ToObject<List<KeyValuePair<TKey, TVal>>>();
      if (list == null) {
        return existingValue;
      }
      return list.ToDictionary(x => x.Key, x => x.Value);
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
      // Writes the dictionary's pairs as a list through the given serializer, so that serializer's
      // settings and converters apply to keys and values.
      JToken.FromObject(((Dictionary<TKey, TVal>)value).ToList(), serializer).WriteTo(writer);
    }
  }
}
