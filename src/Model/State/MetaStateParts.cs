/*
 * Field-only classes grouping meta state: perk bonuses and feature flags, embark options and
 * picks, the setup conditions of a game, and records for marketing, stats, analytics, gameplay
 * preferences, economy, tutorial progress, goals, save support, game history, narration and
 * ironman runs. None of these classes has methods, so any rule about the values has to be kept by
 * the code that fills them. Most collections start empty so callers can add without a null check.
 * Several lists and dictionaries have no initializer, though, and start null.
 */
using System.Collections.Generic;
using Rendania.Model.Goals;
using Rendania.Model.State.CustomGames;
using Rendania.Tutorial.Model;
using UnityEngine;

namespace Rendania.Model.State
{
	public class MetaPerksState
	{
		/// <summary>
		/// Starts at 1 rather than 0, unlike the integer bonus counters below, which all default to
		/// 0.
		/// </summary>
		public int unlockedHubs = 1;

		public List<string> racesWithRevealEffect = new List<string>();

		public List<string> unlockedFactions = new List<string>();

		public List<string> housesWithUpgrades = new List<string>();

		public List<string> capitalHomeDecorations = new List<string>();

		public int bonusReputationRewardsPicks;

		public int bonusPreparationPoints;

		public int bonusSeasonRewardsAmount;

		public int bonusCaravans;

		public int bonusTradeRoutesLimit;

		public int bonusCapitalVision;

		public int bonusTownsVision;

		public int bonusEmbarkRange;

		public int bonusTraderMerchSlots;

		public int rawDepositsChargesBonus;

		public int globalBuildingStorageBonus;

		public int bonusCornerstonesRerolls;

		public int bonusGracePeriod;

		public int globalCapacityBonus;

		public int bonusFarmArea;

		/// <summary>
		/// Float rates and multipliers here, this one included, default to 0.
		/// </summary>
		public float currencyMultiplayer;

		public float tradersIntervalBonusRate;

		public float traderSellPriceBonusRates;

		public float traderMerchandisePriceBonusRates;

		public float reputationPenaltyBonusRate;

		public float globalSpeedBonusRate;

		public float fuelConsumptionBonusRate;

		public float newcommersGoodsBonusRate;

		public float globalProductionSpeedBonusRate;

		public float hearthSacraficeTimeBonusRate;

		public float farmingBonusRate;

		public float constructionSpeedBonusRate;

		public float relicsWorkingSpeedBonusRate;

		public float bonusEmbarkGoodsAmount;

		public float globalExtraProductionChanceBonus;

		public float grassAmountBonusRatio;

		/// <summary>
		/// Feature flags in this class all default to false.
		/// </summary>
		public bool tradeRoutesEnabled;

		public bool timedOrdersEnabled;

		public bool consumptionControlEnabled;

		public bool dailyChallengeEnabled;

		public bool customGameEnabled;

		public bool reputationRewardsRerollEnabled;

		public bool goalsEnabled;

		public bool rainpunkEnabled;

		public bool mineUpgradesEnabled;

		public bool mainStorageHaulersEnabled;

		public bool secondaryStorageHaulersEnabled;

		public bool homeEnbabled;
	}
	public class EmbarkBonusesState
	{
		/// <summary>
		/// Offered and picked entries share one shape: a name plus a cost.
		/// </summary>
		public List<ConditionPickState> buildingsOptions = new List<ConditionPickState>();

		public List<ConditionPickState> buildingsPicked = new List<ConditionPickState>();

		public List<ConditionPickState> effectsOptions = new List<ConditionPickState>();

		public List<ConditionPickState> rewardsPicked = new List<ConditionPickState>();

		/// <summary>
		/// Good options and picks also carry an amount besides the name and cost.
		/// </summary>
		public List<GoodPickState> goodsOptions = new List<GoodPickState>();

		public List<GoodPickState> goodsPicked = new List<GoodPickState>();

		public List<EmbarkCaravanState> caravans = new List<EmbarkCaravanState>();
	}
	public class MetaConditionsState
	{
		public bool isTutorial;

		public int seed;

		/// <summary>
		/// Map and biome are stored as strings, with the world position as a Vector3Int field.
		/// </summary>
		public string map;

		public string biome;

		public Vector3Int worldField;

		public bool isDailyChallange;

		public bool isCustomGame;

		public string difficulty;

		public int embarkPointsUsed;

		public string blueprintsConfig;

		public bool isBlightActive;

		public float blightFootprintRate;

		public float blightCorruptionRate;

		public int reputationToWin;

		public int reputationPenaltyToLoose;

		public float reputationPenaltyPerSec;

		public float drizzleDuration;

		public float clearanceDuration;

		public float stormDuration;

		public int positiveSeasonalEffectsAmount;

		public int negativeSeasonalEffectsAmount;

		/// <summary>
		/// Setup lists start empty, except seasonalEffects below, which starts null.
		/// </summary>
		public List<string> races = new List<string>();

		public List<string> initialVillagers = new List<string>();

		public List<TradeTownEmbarkState> tradeTowns = new List<TradeTownEmbarkState>();

		public List<Good> embarkGoods = new List<Good>();

		public List<string> embarkEffects = new List<string>();

		public List<string> embarkBuildings = new List<string>();

		public List<string> earlyEffects = new List<string>();

		public List<string> lateEffects = new List<string>();

		public List<string> effectsToRecord = new List<string>();

		public List<SeasonalEffect> seasonalEffects;

		public List<MetaCurrency> rewards = new List<MetaCurrency>();
	}
	public class TradeTownEmbarkState
	{
		public int distance;

		public string townName;

		public bool hasStaticName;

		public string biome;

		public string faction;
	}
	public class EmbarkCaravanState
	{
		/// <summary>
		/// None of the caravan's lists has an initializer, so each is null until assigned.
		/// </summary>
		public int revealedRaces;

		public List<string> races;

		public List<string> villagers;

		public List<Good> embarkGoods;

		public List<Good> bonusEmbarkGoods;

		public List<string> embarkEffects;

		public List<string> bonusEmbarkEffects;
	}
	/// <summary>
	/// Name and cost of one offered or picked embark option.
	/// </summary>
	public class ConditionPickState
	{
		public string name;

		public int cost;
	}
	public class GoodPickState
	{
		public string name;

		public int amount;

		public int cost;
	}
	public class MarketingState
	{
		public bool earlyAccessPopupShown;

		public List<string> updatesSeen = new List<string>();

		public List<string> completedVotes = new List<string>();

		public bool sfEventCompleted;

		public bool sfEventPopupShown;

		public int lastUsedTwitchId;
	}
	public class MetaStats
	{
		public bool lastGameCompleted;

		public int session;

		public int gamesStarted;

		public int gamesFinished;

		public int gamesWon;

		public int gamesLost;

		/// <summary>
		/// Total play time is a double, while the current session's time is a float.
		/// </summary>
		public double timeSpentInGame;

		public float timeSpentInCurrentSession;

		/// <summary>
		/// Starts at 2 rather than 0.
		/// </summary>
		public int highestWonDifficulty = 2;

		public string highestWonSeal;
	}
	public class MetaAnalyticsState
	{
		public List<TutorialPhase> ftueSteps = new List<TutorialPhase>();

		public List<string> completedFtueEvents = new List<string>();
	}
	public class MetaGameplayState
	{
		public bool hasActiveGame;

		public bool isUsingGridStorageView;

		public long lastFinishedDaily;

		/// <summary>
		/// Starts at int.MinValue, below any index of 0 or above.
		/// </summary>
		public int lastPickedDifficlty = int.MinValue;

		public List<string> finishedDailyDifficulties = new List<string>();

		/// <summary>
		/// Defaults to true, unlike the other flags in this class.
		/// </summary>
		public bool worldTutorialsHUDShown = true;

		/// <summary>
		/// Maps a string key to a list of strings; the inner lists are not pre-created.
		/// </summary>
		public Dictionary<string, List<string>> lastBiomMaps = new Dictionary<string, List<string>>();

		public Dictionary<string, int> workshopsGlobalLimits = new Dictionary<string, int>();

		public Dictionary<string, int> internalStoragesLimits = new Dictionary<string, int>();

		public Dictionary<string, int> mainStoragesLimits = new Dictionary<string, int>();

		/// <summary>
		/// Plain list of string keys, kept apart from the limits maps above.
		/// </summary>
		public List<string> mainStoragesLimitsActivation = new List<string>();

		public List<string> trackedGoods = new List<string>();

		public List<string> playedWorldEffects = new List<string>();

		public bool everChangedContractedSeals;

		/// <summary>
		/// Contracted seal names start empty; the flag above is separate and starts false.
		/// </summary>
		public List<string> contractedSeals = new List<string>();
	}
	public class MetaEconomyState
	{
		public int currentCycleExp;

		public Dictionary<string, int> metaCurrencies = new Dictionary<string, int>();

		public Dictionary<string, int> currentCycleMetaCurrencies = new Dictionary<string, int>();

		/// <summary>
		/// Lifetime totals are long, while the other two currency maps hold int.
		/// </summary>
		public Dictionary<string, long> lifetimeMetaCurrencies = new Dictionary<string, long>();
	}
	public class TutorialState
	{
		public bool introCompleted;

		public TutorialPhase phase;

		public TutorialPhase persistentPhase;

		public List<string> finishedTutorials = new List<string>();

		public List<string> activeInfo = new List<string>();

		public List<string> activeWorldInfo = new List<string>();

		public List<string> completedInfo = new List<string>();
	}
	public class MetaGoalsState
	{
		public List<GoalState> goals = new List<GoalState>();
	}
	public class SavesSupportState
	{
		public string worldSupportCode;

		public string gameSupportCode;

		public bool highestSealTransitionCompleted;

		public bool modifierRewardToGrant;

		public List<MetaCurrency> currentRunRewards = new List<MetaCurrency>();
	}
	public class GamesHistoryState
	{
		public List<GameHistoryState> records = new List<GameHistoryState>();
	}
	public class GameHistoryState
	{
		/// <summary>
		/// Timestamp as a long, like lastChange in custom layouts and lastFinishedDaily.
		/// </summary>
		public long endTimestamp;

		public bool hasStaticName;

		public string name;

		public bool hasWon;

		public string gameTypeKey;

		public string difficulty;

		public string biome;

		public int level;

		public int upgrades;

		public int years;

		public float gameTime;

		/// <summary>
		/// The collections in a history record have no initializer and stay null until set.
		/// </summary>
		public Dictionary<string, int> races;

		public List<string> cornerstones;

		public List<string> buildings;

		public List<string> modifiers;

		public List<string> seasonalEffects;

		/// <summary>
		/// These numeric stats start at -1, and maxHubLevel at -2, rather than 0.
		/// </summary>
		public float tradeValueInAmbers = -1f;

		public int buildingsMovedAmount = -1;

		public int hearthCorruptedAmount = -1;

		public int institutionsBuildAmount = -1;

		public int maxHubLevel = -2;
	}
	public class NarrationState
	{
		/// <summary>
		/// Defaults to 0, unlike handType below.
		/// </summary>
		public int lastLoreTopicShownGame;

		/// <summary>
		/// Starts at -1 rather than 0.
		/// </summary>
		public int handType = -1;

		public List<string> tags = new List<string>();

		public Dictionary<string, TopicState> topics = new Dictionary<string, TopicState>();
	}
	public class IronmanState
	{
		public bool acceptedTerms;

		public bool failuresRewardsGranted;

		public bool resultSaved;

		public bool forfeited;

		public bool cutscenePlayed;

		public int completedPicks;

		/// <summary>
		/// Null until a pick is assigned.
		/// </summary>
		public IronmanPickState currentPick;

		/// <summary>
		/// Maps a string key to an int count; starts empty.
		/// </summary>
		public Dictionary<string, int> seenUpgrades = new Dictionary<string, int>();
	}
	public class IronmanPickState
	{
		/// <summary>
		/// No initializer, so null until assigned.
		/// </summary>
		public List<IronmanPickOption> options;
	}
	public class IronmanPickOption
	{
		/// <summary>
		/// Stored as a string rather than a model reference, as in TopicState.
		/// </summary>
		public string model;
	}
	public class TopicState
	{
		public string model;

		/// <summary>
		/// Per-topic count next to the model name; NarrationState's topics dictionary holds these
		/// by string key.
		/// </summary>
		public int amountShown;
	}
}
