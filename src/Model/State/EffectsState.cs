/*
 * Holds the running totals of effect modifiers: per-key bonus dictionaries, owner lists, scalars
 * and tick timers, all serialized with Newtonsoft.Json. Two dictionaries are keyed by
 * HostilitySource and pass through DictionaryConverter, which stores them as arrays of key/value
 * pairs. After loading, OnDeserialized rebuilds both with HostilitySourceComparer. PaymentState
 * records one pending payment with its goods, due date, effect context and auto-payment mode.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Rendania.Buildings;
using Rendania.MapObjects;
using UnityEngine;
using Newtonsoft.Json;

namespace Rendania.Model.State {
  public class EffectsState {
    public List<PaymentState> payments = new();
    public List<string> backgroundEffects = new();
    public Dictionary<string, int> rawGoodsProductionBonus = new();
    public Dictionary<string, float> buildingPercentageProductionBonus = new();
    public Dictionary<string, float> buildingPercentageExtraProductionBonus = new();
    public Dictionary<string, float> recipesTagsPercentageProductionBonus = new();
    public Dictionary<string, float> recipesTagsProductionRateBonus = new();
    public Dictionary<string, int> professionsBonusCapacity = new();
    public Dictionary<string, float> professionsBonusSpeed = new();
    public Dictionary<string, int> buildingRawStorageBonus = new();
    public Dictionary<string, float> buildingPercentageProductionRateBonus = new();
    public Dictionary<string, float> traderSellPriceRates = new();
    public Dictionary<string, int> newcomersRaceBonus = new();
    public Dictionary<string, float> chanceForExtraConsumption = new();
    public Dictionary<string, float> chanceForNoConsumption = new();
    public Dictionary<string, List<string>> villagerPerksForNeeds = new();
    public Dictionary<string, float> relicsWorkingTimeRateByLabel = new();
    public Dictionary<string, int> housesBonusCapacity = new();
    public Dictionary<string, float> relicsExtraRewardsChanceBonusByLabel = new();
    /// <summary>
    /// DictionaryConverter writes this as a JSON array of key/value pairs instead of a JSON object
    /// and reads it back the same way; OnDeserialized then swaps its comparer.
    /// </summary>
    [JsonConverter(typeof(DictionaryConverter<HostilitySource, int>))]
    public Dictionary<HostilitySource, int> hostilitySourceChanges = new();
    /// <summary>
    /// Stored through the same pair-array converter as hostilitySourceChanges, and likewise
    /// re-keyed with HostilitySourceComparer after loading.
    /// </summary>
    [JsonConverter(typeof(DictionaryConverter<HostilitySource, List<string>>))]
    public Dictionary<HostilitySource, List<string>> hostilitySourceBlocks = new();
    public List<Good> goodsPerMinute = new();
    public Dictionary<string, int> waterPerMinute = new();
    public Dictionary<string, float> waterPerMinuteProgress = new();
    public Dictionary<string, List<string>> buildingsGlobalPerks = new();
    public List<TimedGoodsEffectState> goodsToRemove = new();
    public List<string> gladeInfoOwners = new();
    public List<string> extraGladesEffects = new();
    public List<string> dangerousGladeInfoBlocksOwners = new();
    public List<string> pauseBlockOwners = new();
    public List<string> hearthSacrificeBlockOwners = new();
    public List<string> villagerDeathEffectBlockOwners = new();
    public List<string> villagersGlobalPerks = new();
    public List<string> villagersFoodPerks = new();
    public List<string> spawnBuildingOnDeathEffects = new();
    public List<string> spawnDepositOnDeathEffects = new();
    public List<string> additionalDeathEffects = new();
    public List<string> traderAssaultExtraConsequence = new();
    public List<string> traderLocks = new();
    public List<string> routesLocks = new();
    public List<string> ordersLocks = new();
    public List<string> leavingLocks = new();
    public List<string> reputationFromResolveLocks = new();
    public List<string> favoringLocks = new();
    public List<string> consumptionControlLocks = new();
    public List<string> movingBuildingsLocks = new();
    public List<string> movingAllBuildingsEnablers = new();
    public List<string> traderAttackPenaltiesLocks = new();
    public List<string> seasonChangeLocks = new();
    public List<string> saveVillagersForGoodsEffects = new();
    public List<string> lockedEffectsTags = new();
    /// <summary>
    /// String-keyed perk entries; each PerkState carries its own name, a hidden flag and a stack
    /// count that starts at 1.
    /// </summary>
    public Dictionary<string, PerkState> perks = new();
    /// <summary>
    /// Tick timers kept as plain floats in the saved state, so their values carry across a save and
    /// load.
    /// </summary>
    public float nextGoodsPerMinTick;
    public float lastWaterPerMinTick;
    /// <summary>
    /// Fields from here on that are initialised to 1 keep that value on construction and when a
    /// loaded save omits them, since Newtonsoft.Json only overwrites members present in the JSON;
    /// fields with no initialiser start at 0.
    /// </summary>
    public float plantingSpeed = 1f;
    public float harvestingSpeed = 1f;
    public float fuelConsumptionSpeed = 1f;
    public float hearthSacraficeTimeRate = 1f;
    public float constructionSpeed = 1f;
    public float constructionCost = 1f;
    public float globalBlightRateBonus;
    public float globalProductionRateBonus;
    public float globalExtraProductionChanceBonus;
    public float globalNoProductionChanceBonus;
    public float relicsWorkingTimeRate = 1f;
    public float relicsBonusDangerousWorkingTimeRate;
    public float relicsExtraRewardsChance;
    public float relicsDangerousExtraRewardsChance;
    public float grassAmountRatio = 1f;
    public float drizzleLength = 1f;
    public float clearanceleLength = 1f;
    public float stormLength = 1f;
    public float resolveToReputationRatio = 1f;
    public float leavingRate = 1f;
    public float newcommersGoodsRate = 1f;
    public float bonusReputationPenaltyPerReputation;
    public float bonusBuildingsRefundRate;
    public float bonusHearthCorruptionRate;
    public float bonusCystBurningTime;
    public float traderGlobalSellPriceRate = 1f;
    public float traderMerchandisePriceBonusRates;
    public float tradeRoutesSpeed = 1f;
    public float villagersBreakTimeRate = 1f;
    public float globalSpeedFactor = 1f;
    public float roadsSpeedFactor = 1f;
    public float offroadSpeedFacotr = 1f;
    public float resolveNegativeChangeRate = 1f;
    public float tradersIntervalRate = 1f;
    public float newcomersIntervalRate = 1f;
    public float enginesBlightRate = 1f;
    public int newYearEffectMultiplayer = 1;
    public int globalBonusCapacity;
    public int bonusWaterTanksCapacity;
    public int bonusHearthRange;
    public int hungerMultiplier = 1;
    public int bonusGlobalReputationTresholdIncrease;
    public int globalStoragesBonusCapacity;
    public int globalHousesBonusCapacity;
    public int hearthBonusHP;
    public int reputationRewardRerollBonusCost;
    public int newcomersBonus;
    public int smallDepositsChargesBonus;
    public int largeDepositsChargesBonus;
    public int bonusTradeRoutes;
    public int bonusReputationRewardsOptions;
    public int bonusSeasonalRewardsOptions;
    public int bonusOrdersOptions;
    public int bonusTimedOrdersAmount;
    public int bonusGracePeriod;
    public int bonusTraderMerchSlots;
    public int bonusTradeRoutesRewards;
    public int bonusTradeRoutesFuel;
    public int wildcardPicks;
    public int bonusCorruptionPerRemovedCyst;
    public int bonusSacrificeStacks;
    public int positiveSeasonalEffectsMinHostilityChange;
    public int negativeSeasonalEffectsMinHostilityChange;
    public List<Vector2Int> revealedGrassLocations = new();
    public List<Vector2Int> revealedSpringsLocations = new();
    public bool altarActive;
    public int requestedGrassLocation;
    public int requestedSpringsLocation;

    /// <summary>
    /// Runs after Newtonsoft.Json has filled the object. DictionaryConverter builds dictionaries
    /// with the default key comparer, so both hostility dictionaries are copied into new ones that
    /// use HostilitySourceComparer. The null checks skip a dictionary that the JSON left null.
    /// Instances created in code rather than loaded keep the default comparer from their
    /// initialisers.
    /// </summary>
    [OnDeserialized]
    void OnDeserialized(System.Runtime.Serialization.StreamingContext context) {
      if (hostilitySourceChanges != null) {
        hostilitySourceChanges = hostilitySourceChanges.ToDictionary(p => p.Key, p => p.Value, new HostilitySourceComparer());
      }
      if (hostilitySourceBlocks != null) {
        hostilitySourceBlocks = hostilitySourceBlocks.ToDictionary(p => p.Key, p => p.Value, new HostilitySourceComparer());
      }
    }
  }

  /// <summary>
  /// One pending payment: the goods owed, the date it falls due, the effect context type and id it
  /// belongs to, and its auto-payment mode; model and penaltyModel are string names.
  /// </summary>
  public class PaymentState {
    public string model;
    public string penaltyModel;
    public Effects.EffectContextType contextType;
    public int contextId;
    public Good payment;
    public GameDate dueDate;
    public AutoPaymentType autoPaymentType;
  }
}
