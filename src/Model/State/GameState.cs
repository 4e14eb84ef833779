/*
 * The root of the serializable game save. GameState gathers one section object per subsystem, and
 * the classes after it define the sections for world layout, buildings, actors, game conditions,
 * building effects and preferences. Each section is a plain data holder with public fields and no
 * behavior, so saving and loading rest on Json.NET's field handling plus the converters declared
 * here. Most collections are created empty by their initializers, but some lists and dictionaries
 * start null and must be assigned before use.
 */
using System.Collections.Generic;
using UnityEngine;
using Rendania.Buildings;
using Rendania.Characters;
using Rendania.Characters.Carts;
using Rendania.Characters.Villagers;
using Rendania.Controller;
using Rendania.Controller.Generator;
using Rendania.Effects;
using Rendania.MapObjects;
using Rendania.Model.Effects;
using Rendania.Model.Goals;
using Newtonsoft.Json;
using OrdersState = Rendania.Model.State.OrdersState;

namespace Rendania.Model.State
{
    public class GameState
    {
        /// <summary>
        /// Only this field is left null in a fresh GameState. Every other section is created by its
        /// initializer, so when Json.NET builds the object through the default constructor, a
        /// section absent from the saved JSON stays an empty instance rather than null.
        /// </summary>
        public string version;
        public GameWorldState world = new GameWorldState();
        public BuildingsState buildings = new BuildingsState();
        public ActorsState actors = new ActorsState();
        public PrefsState prefs = new PrefsState();
        public BuildingsEffectsState buildingsEffects = new BuildingsEffectsState();
        public EffectsState effects = new EffectsState();
        public GameHookedEffectsState hookedEffects = new GameHookedEffectsState();
        public GameStats stats = new GameStats();
        public EngineState engine = new EngineState();
        public CameraState camera = new CameraState();
        public GameplayState gameplay = new GameplayState();
        public OrdersState orders = new OrdersState();
        public GameObjectivesState gameObjectives = new GameObjectivesState();
        public TradeState trade = new TradeState();
        public AltarChargesState altar = new AltarChargesState();
        public ContentState content = new ContentState();
        public ConditionsState conditions = new ConditionsState();
        public ReputationRewardsState reputationRewards = new ReputationRewardsState();
        public NewcomersState newcomers = new NewcomersState();
        public TrendsState trends = new TrendsState();
        public EventsState events = new EventsState();
        public HostilityState hostility = new HostilityState();
        public BlightActivationState  blightActivation = new BlightActivationState();
        public SeasonalEffectsState seasonalEffects = new SeasonalEffectsState();
        public TwitchGameState twitch = new TwitchGameState();
        public SealGameState sealGame = new SealGameState();
    }

    /// <summary>
    /// Models such as races, biome, map, difficulty and blueprints config are stored by name
    /// string, so the saved JSON holds plain strings rather than asset objects.
    /// </summary>
    public class ConditionsState
    {
        public List<string> races = new List<string>();
        public List<string> revealedRaces = new List<string>();
        public List<string> initialVillagers = new List<string>();
        public int bonusPreparationPointsUsed;
        public List<TradeTownEmbarkState> tradeTowns = new List<TradeTownEmbarkState>();
        public List<Good> embarkGoods = new List<Good>();
        public bool isTutorial;
        public int seed;
        public string mapName;
        public string biomeName;
        public string difficulty;
        public Vector3Int worldMapField;
        public bool isDailyChallange;
        public bool isCustomGame;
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
        /// Unlike the lists around it, seasonalEffects has no initializer and is null until
        /// assigned.
        /// </summary>
        public List<SeasonalEffect> seasonalEffects;
        public List<string> earlyEffects = new List<string>();
        public List<string> lateEffects = new List<string>();
        public List<string> effectsToRecord = new List<string>();
        public List<MetaCurrency> rewards = new List<MetaCurrency>();
    }

    public class GameWorldState
    {
        public Vector2Int origin;
        public Vector2Int mainStorageField;
        public int mainStorageRotation;
        public Vector2Int mainHearthField;
        public int mainHearthRotation;
        public Vector2Int sealField;
        /// <summary>
        /// fields and glades have no initializer and stay null until assigned; every other
        /// collection in this class starts empty.
        /// </summary>
        public Map<FieldState> fields;
        public List<GladeState> glades;
        public List<GladeExplorationState> gladesExploration = new List<GladeExplorationState>();

        /// <summary>
        /// Json.NET writes a dictionary as a JSON object whose property names are strings, so a
        /// Vector2Int key needs custom handling. This attribute, like the ones below, hands the
        /// coordinate-keyed dictionary to DictionaryConverter.
        /// </summary>
        [JsonConverter(typeof(DictionaryConverter<Vector2Int, NaturalResourceState>))]
        public Dictionary<Vector2Int, NaturalResourceState> naturalResources =
            new Dictionary<Vector2Int, NaturalResourceState>();

        [JsonConverter(typeof(DictionaryConverter<Vector2Int, ResourceDepositState>))]
        public Dictionary<Vector2Int, ResourceDepositState> resourcesDeposits = new Dictionary<Vector2Int, ResourceDepositState>();
        
        [JsonConverter(typeof(DictionaryConverter<Vector2Int, SpringState>))]
        public Dictionary<Vector2Int, SpringState> springs = new Dictionary<Vector2Int, SpringState>();
        
        [JsonConverter(typeof(DictionaryConverter<Vector2Int, OreState>))]
        public Dictionary<Vector2Int, OreState> ore = new Dictionary<Vector2Int, OreState>();

        /// <summary>
        /// gladesRewards, gladesBuildings and landPatches share the GladeObjectState value type but
        /// are kept as separate coordinate-keyed dictionaries, so a lookup must target the right
        /// one.
        /// </summary>
        [JsonConverter(typeof(DictionaryConverter<Vector2Int, GladeObjectState>))]
        public Dictionary<Vector2Int, GladeObjectState> gladesRewards = new Dictionary<Vector2Int, GladeObjectState>();

        [JsonConverter(typeof(DictionaryConverter<Vector2Int, GladeObjectState>))]
        public Dictionary<Vector2Int, GladeObjectState> gladesBuildings = new Dictionary<Vector2Int, GladeObjectState>();

        [JsonConverter(typeof(DictionaryConverter<Vector2Int, GladeRelicState>))]
        public Dictionary<Vector2Int, GladeRelicState> gladesRelics = new Dictionary<Vector2Int, GladeRelicState>();

        [JsonConverter(typeof(DictionaryConverter<Vector2Int, GladeObjectState>))]
        public Dictionary<Vector2Int, GladeObjectState> landPatches = new Dictionary<Vector2Int, GladeObjectState>();
    }

    /// <summary>
    /// Each building kind has its own typed list, so a saved building's kind follows from the list
    /// that holds it.
    /// </summary>
    public class BuildingsState
    {
        public List<HouseState> houses = new List<HouseState>();
        public List<FarmState> farms = new List<FarmState>();
        public List<FarmfieldState> farmfields = new List<FarmfieldState>();
        public List<WorkshopState> workshops = new List<WorkshopState>();
        public List<MineState> mines = new List<MineState>();
        public List<RoadState> roads = new List<RoadState>();
        public List<StorageState> storages = new List<StorageState>();
        public List<HearthState> hearths = new List<HearthState>();
        public List<GathererHutState> gathererHuts = new List<GathererHutState>();
        public List<CampState> camps = new List<CampState>();
        public List<DecorationState> decorations = new List<DecorationState>();
        public List<InstitutionState> institutions = new List<InstitutionState>();
        public List<RelicState> relics = new List<RelicState>();
        public List<TradingPostState> tradingPosts = new List<TradingPostState>();
        public List<CollectorState> collectors = new List<CollectorState>();
        public List<AltarState> altars = new List<AltarState>();
        public List<ShrineState> shrines = new List<ShrineState>();
        public List<BlightPostState> blightPosts = new List<BlightPostState>();
        public List<HydrantState> hydrants = new List<HydrantState>();
        public List<ExtractorState> extractors = new List<ExtractorState>();
        public List<RainCatcherState> rainCatchers = new List<RainCatcherState>();
        public List<SealState> seals = new List<SealState>();
        public int blightPostsLimit;
        /// <summary>
        /// These maps use string keys and string lists, referring to models by name rather than by
        /// object.
        /// </summary>
        public Dictionary<string, int> workshopsGlobalLimits = new Dictionary<string, int>();
        public Dictionary<string, List<string>> recipes = new Dictionary<string, List<string>>();
        public Dictionary<string, List<string>> goodsToBuildingsMap = new Dictionary<string, List<string>>();
        public Dictionary<string, List<string>> workplacesPerks = new Dictionary<string, List<string>>();
        /// <summary>
        /// Holds the same kind of string lists as workplacesPerks, but keyed by an int id instead
        /// of a string.
        /// </summary>
        public Dictionary<int, List<string>> workplacesPerksById = new Dictionary<int, List<string>>();
    }

    public class ActorsState
    {
        /// <summary>
        /// Actors are split by role into separate typed lists, and carts have three lists of their
        /// own.
        /// </summary>
        public List<VillagerState> villagers = new List<VillagerState>();
        public List<BuilderState> builders = new List<BuilderState>();
        public List<ClerkState> clerks = new List<ClerkState>();
        public List<FarmerState> farmers = new List<FarmerState>();
        public List<FireKeeperState> fireKeepers = new List<FireKeeperState>();
        public List<GathererState> gatherers = new List<GathererState>();
        public List<ForagerState> foragers = new List<ForagerState>();
        public List<MinerState> miners = new List<MinerState>();
        public List<WorkshopWorkerState> workshopWorkers = new List<WorkshopWorkerState>();
        public List<CollectorWorkerState> collectorWorkers = new List<CollectorWorkerState>();
        public List<ScoutState> scouts = new List<ScoutState>();
        public List<BlightFighterState> blightFighters = new List<BlightFighterState>();
        public List<GeologistState> geologists = new List<GeologistState>();
        public List<RainCatcherWorkerState> rainCatcherWorkers = new List<RainCatcherWorkerState>();
        public List<HaulerState> haulers = new List<HaulerState>();
        public List<CartState> carts = new List<CartState>();
        public List<ProductionStorageCartState> storageCarts = new List<ProductionStorageCartState>();
        public List<HaulerCartState> haulersCarts = new List<HaulerCartState>();
        
        public List<string> racesWithRevealEffectApplied = new List<string>();
        /// <summary>
        /// These string-keyed dictionaries have no initializer and are null until assigned, unlike
        /// globalResolveEffects below.
        /// </summary>
        public Dictionary<string, float> currentRacesResolve;
        public Dictionary<string, float> targetRacesResolve;
        public Dictionary<string, float> leavingProgress;
        public Dictionary<string, float> lastLeavingInProgress;
        public Dictionary<string, float> lastVillagerLeftTime;
        public Dictionary<string, float> racesReputationGains;
        public Dictionary<string, ResolveEffectState> globalResolveEffects = new Dictionary<string, ResolveEffectState>();
        /// <summary>
        /// A two-level map from an outer string key to an inner string key to an effect state; the
        /// inner dictionary for a key must exist before an entry can be added under it.
        /// </summary>
        public Dictionary<string, Dictionary<string, ResolveEffectState>> raceResolveEffects;
        /// <summary>
        /// consumptionPermits nests a second dictionary per key in the same way and, like
        /// rawFoodConsumptionPermits, starts null.
        /// </summary>
        public Dictionary<string, Dictionary<string, bool>> consumptionPermits;
        public Dictionary<string, bool> rawFoodConsumptionPermits;
        public string favoriteRace;
        public float lastFavoringStopTime = -100;
    }

    public class BuildingsEffectsState
    {
        public List<string> activeInstitutionsEffects = new List<string>();
    }

    public class PrefsState
    {
        public bool autoCollectTradeRoutes;
        public bool onlyAvailableTradeRoutes;
        /// <summary>
        /// allowedFuels and fuelsPriority have no initializer and stay null until assigned, while
        /// the two lists below start empty.
        /// </summary>
        public List<string> allowedFuels;
        public Dictionary<string, int> fuelsPriority;
        public List<string> panelEnabledForRaces = new List<string>();
        public List<News> activeNews = new List<News>();
    }
}
