/*
 * Holds the game's static content model as one Unity ScriptableObject asset: folder-path constants
 * for each kind of model asset, tuning values with min/max bounds, serialized arrays of every
 * model type, sub-config references and UI colors. Runtime code finds a model by name through
 * paired Get/Contains methods. Each method gives its own private ModelCache the matching public
 * array on every call, so the array holds the data and the cache only does the lookup. Seasonal
 * effects are split over two arrays and merged by two methods that try the simple set before the
 * conditional one. LoadEditorSettings returns the instance the running MainController holds, after
 * calling SetUpContent when asked.
 */
using System;
using System.Linq;
using Rendania.Buildings;
using Rendania.Buildings.UI;
using Rendania.Characters.Villagers;
using Rendania.Controller;
using Rendania.Controller.Generator;
using Rendania.Model.Configs;
using Rendania.Model.Configs.CustomGame;
using Rendania.Model.Effects;
using Rendania.Model.Goals;
using Rendania.Model.LandPatches;
using Rendania.Model.Meta;
using Rendania.Model.Narration;
using Rendania.Model.Orders;
using Rendania.Model.Trade;
using Rendania.Model.Twitch;
using Rendania.Model.ViewsConfigurations;
using Rendania.Services;
using Rendania.Services.Queries;
using Rendania.Services.Saving;
using Rendania.Services.Trading;
using Rendania.WorldMap;
using Rendania.WorldMap.Model;
using Rendania.WorldMap.UI;
using UnityEngine;

namespace Rendania.Model
{
    /// <summary>
    /// The attribute adds a "Rendania/Settings" entry to the Unity editor's Create menu, so new
    /// instances of this asset are made from there. The public fields below are what Unity
    /// serializes into that asset. Field initializers only supply values for a newly created asset,
    /// or for a field the asset has no stored value for. Renaming a public field loses the value
    /// stored under the old name.
    /// </summary>
    [CreateAssetMenu(menuName = "Rendania/Settings")]
    public class Settings : ScriptableObject
    {
        /// <summary>
        /// Root that nearly every folder constant below is built from. The constants are const, so
        /// each concatenation is folded at compile time. For example, TagsFolderPath becomes
        /// "Assets/GameModel/Tags".
        /// </summary>
        public const string ModelPath = "Assets/GameModel";
        /// <summary>
        /// Written out in full rather than built from ModelPath, so editing ModelPath alone leaves
        /// this path pointing at the old folder.
        /// </summary>
        public const string SettingsPath = "Assets/GameModel/Settings.asset";

        /// <summary>
        /// Each constant from here to the next blank line is ModelPath plus one subfolder name. A
        /// change to ModelPath moves all of them together.
        /// </summary>
        public const string TagsFolderPath = ModelPath + "/Tags";
        public const string GoodsFolderPath = ModelPath + "/Goods";
        public const string GoodsCategoriesFolderPath = ModelPath + "/GoodsCategories";
        public const string NeedsFolderPath = ModelPath + "/Needs";
        public const string ResolveEffectsFolderPath = ModelPath + "/ResolveEffects";
        public const string ProfessionsFolderPath = ModelPath + "/Professions";
        public const string RacesFolderPath = ModelPath + "/Races";
        public const string CartsFolderPath = ModelPath + "/Carts";
        public const string BuildingsCategoriesFolderPath = ModelPath + "/BuildingCategories";
        public const string BuildingsFolderPath = ModelPath + "/Buildings";
        /// <summary>
        /// Relics, institutions, workshops and mines nest one level under the buildings folder,
        /// e.g. "Assets/GameModel/Buildings/Relics". So any search of BuildingsFolderPath that
        /// includes subfolders also covers these four.
        /// </summary>
        public const string RelicsFolderPath = ModelPath + "/Buildings/Relics";
        public const string InstitutionsFolderPath = ModelPath + "/Buildings/Institutions";
        public const string WorkshopsFolderPath = ModelPath + "/Buildings/Workshops";
        public const string MinesFolderPath = ModelPath + "/Buildings/Mines";
        public const string NaturalResourcesFolderPath = ModelPath + "/NaturalResources";
        public const string ResourcesDepositsFolderPath = ModelPath + "/ResourcesDeposits";
        public const string SpringsFolderPath = ModelPath + "/Springs";
        public const string ResourcesChunksFolderPath = ModelPath + "/ResourcesChunks";
        public const string OreFolderPath = ModelPath + "/Ore";
        public const string OrdersFolderPath = ModelPath + "/Orders";
        public const string OrdersTiersFolderPath = ModelPath + "/OrdersTiers";
        /// <summary>
        /// Resolves to "Assets/GameModel/Rewards". The folder name differs from the constant's
        /// name, so search for the folder by this value, not by "Effects".
        /// </summary>
        public const string EffectsFolderPath = ModelPath + "/Rewards";
        public const string CycleEffectsFolderPath = ModelPath + "/CycleEffects";
        public const string BuildingsPerksFolderPath = ModelPath + "/BuildingsPerks";
        public const string GladesFolderPath = ModelPath + "/Glades";
        public const string TradersFolderPath = ModelPath + "/Traders";
        public const string BiomsFolderPath = ModelPath + "/Biomes";
        public const string LandPatchesFolderPath = ModelPath + "/LandPatches";
        public const string TradeRoutesFolderPath = ModelPath + "/TradeRoutes";
        public const string ConfigsFolderPath = ModelPath + "/Configs";
        public const string MetaRewardsPath = ModelPath + "/MetaRewards";
        public const string CapitalUpgradesPath = ModelPath + "/CapitalUpgrades";
        public const string CapitalStructuresPath = ModelPath + "/CapitalStructures";
        public const string LabelsPath = ModelPath + "/Labels";
        public const string RecipesPath = ModelPath + "/Recipes";
        /// <summary>
        /// Recipe subfolders are built on RecipesPath rather than ModelPath. For example, this one
        /// is "Assets/GameModel" + "/Recipes" + "/Workshops" =
        /// "Assets/GameModel/Recipes/Workshops".
        /// </summary>
        public const string WorkshopsRecipesPath = RecipesPath + "/Workshops";
        public const string BlightPostsRecipesPath = RecipesPath + "/BlightPosts";
        public const string CampsRecipesPath = RecipesPath + "/Camps";
        public const string GathererHutsRecipesPath = RecipesPath + "/GathererHuts";
        public const string MinesRecipesPath = RecipesPath + "/Mines";
        public const string CollectorsRecipesPath = RecipesPath + "/Collectors";
        public const string RainCatchersRecipesPath = RecipesPath + "/RainCatchers";
        public const string FarmsRecipesPath = RecipesPath + "/Farms";
        public const string InstitutionsRecipesPath = RecipesPath + "/Institutions";
        public const string RecipesGradesPath = ModelPath + "/RecipesGrades";
        public const string BuildingsTagsPath = ModelPath + "/BuildingsTags";
        public const string DecisionTagsPath = ModelPath + "/DecisionTags";
        public const string VillagersPerksPath = ModelPath + "/VillagersPerks";
        public const string GoalsFolderPath = ModelPath + "/Goals";
        public const string MetaCurrenciesFolderPath = ModelPath + "/MetaCurrencies";
        public const string ModifiersFolderPath = ModelPath + "/Modifiers";
        public const string WorldSealsFolderPath = ModelPath + "/WorldSeals";
        public const string WorldEventsFolderPath = ModelPath + "/WorldEvents";
        /// <summary>
        /// The folder name keeps the same spelling as ChallangeModifierModel and the
        /// challangeModifiers array. Any string match against it must use this exact spelling.
        /// </summary>
        public const string ChallangeModifiersFolderPath = ModelPath + "/ChallangeModifiers";
        public const string AscensionModifiersFolderPath = ModelPath + "/AscensionModifiers";

        public const string FactionsFolderPath = ModelPath + "/Factions";
        public const string NeedsCategoriesPath = ModelPath + "/NeedsCategories";
        public const string ConditionalNeedsEffectsPath = ModelPath + "/ConditionalNeedsEffects";
        public const string SimpleSeasonalEffectsPath = ModelPath + "/SimpleSeasonalEffects";
        public const string WorldPhasesPath = ModelPath + "/WorldPhases";
        /// <summary>
        /// Both wiki paths sit two levels down under "Wiki", giving
        /// "Assets/GameModel/Wiki/Categories" and "Assets/GameModel/Wiki/Topics".
        /// </summary>
        public const string WikiCategoriesPath = ModelPath + "/Wiki/Categories";
        public const string WikiTopicsPath = ModelPath + "/Wiki/Topics";
        public const string DifficultiesFolderPath = ModelPath + "/Difficulties";
        public const string AltarEffectsFolderPath = ModelPath + "/AltarEffects";
        public const string DecorationsTiersFolderPath = ModelPath + "/DecorationsTiers";
        public const string HubTiersFolderPath = ModelPath + "/HubTiers";
        public const string MarketingNewsFolderPath = ModelPath + "/MarketingNews";
        /// <summary>
        /// Resolves to "Assets/GameModel/Biomes", the same string as BiomsFolderPath. Blueprint
        /// configs and biomes therefore share one folder.
        /// </summary>
        public const string BlueprintsConfigsFolderPath = ModelPath + "/Biomes";
        public const string WatersFolderPath = ModelPath + "/Waters";
        public const string TwitchFactionsFolderPath = ModelPath + "/TwitchFactions";
        /// <summary>
        /// Nested under a ViewsConfigurations folder, which matches the namespace of
        /// CornerstonesViewConfiguration, the type held in cornerstonesViewConfigurations.
        /// </summary>
        public const string CornerstonesViewConfigurationPath = ModelPath + "/ViewsConfigurations/Cornerstones";
        public const string IronmanUpgradesTiersPath = ModelPath + "/IronmanUpgradesTiers";
        /// <summary>
        /// Resolves to "Assets/GameModel/Narration", the folder whose name matches the namespace of
        /// the TopicModel type held in topics.
        /// </summary>
        public const string TopicsPath = ModelPath + "/Narration";

        /// <summary>
        /// The only folder constant not under ModelPath, so map data lives outside the game model
        /// root.
        /// </summary>
        public const string MapsFolderPath = "Assets/Maps";

        /// <summary>
        /// Tuning defaults start here. Nothing in this class reads or clamps them; they only carry
        /// the values stored in the asset.
        /// </summary>
        public float BaseSpeed = 2f;
        public int gameplayRaces = 3;

        /// <summary>
        /// From here the min/max fields come in pairs, one pair per tuned quantity. Each pair
        /// bounds the same quantity, for example production speed between 0.1 and 10. This class
        /// neither enforces min &lt;= max nor applies the bounds itself.
        /// </summary>
        public float NeedsConsumptionTime = 3f;
        /// <summary>
        /// Has no max partner, unlike the pairs that follow.
        /// </summary>
        public float minReputationSpeed = .5f;
        /// <summary>
        /// The harvesting and planting pairs are declared interleaved: min harvesting, max
        /// planting, min planting, max harvesting. Match each min with its max by name, not by
        /// position.
        /// </summary>
        public float minHarvestingSpeed = .1f;
        public float maxPlantingSpeed = 2f;
        public float minPlantingSpeed = 0.1f;
        public float maxHarvestingSpeed = 2f;
        public float minProductionSpeed = 0.1f;
        public float maxProductionSpeed = 10f;
        public float minFuelConsumptionRate = 0.1f;
        public float maxFuelConsumptionRate = 2f;
        public float minSeasonLengthRate = 0.1f;
        public float maxSeasonLengthRate = 10f;
        public float minVillagerAbsoluteSpeed = 0.05f;
        public float maxVillagerAbsoluteSpeed = 20f;
        public float minVillagerBreakTimeRate = 0.1f;
        public float maxVillagerBreakTimeRate = 10f;
        public float minTraderIntervalRate = .1f;
        public float maxTraderIntervalRate = 10f;
        public float minNewcomersIntervalRate = .1f;
        public float maxNewcomersIntervalRate = 10f;
        public float minTradingSellValueRate = 0.1f;
        public float maxTradingSellValueRate = 10f;
        public float minResolveToReputationRate = 0.1f;
        public float maxResolveToReputationRate = 10f;
        public float minLeavingRate = 0.1f;
        public float maxLeavingRate = 10f;
        public float minConstructionSpeedRate = 0.1f;
        public float maxConstructionSpeedRate = 10f;
        public float minRelicsWorkingTimeRate = 0.1f;
        public float maxRelicsWorkingTimeRate = 10f;
        /// <summary>
        /// Has no initializer, so a new asset starts at 0 merchant slots. The range is then 0 to 6.
        /// </summary>
        public int minMerchSlots;
        public int maxMerchSlots = 6;
        public float minTradeRoutesSpeed = .1f;
        public float maxTradeRoutesSpeed = 10f;
        public float minBlightRate = 0.1f;
        public float maxBlightRate = 10f;
        /// <summary>
        /// Also left at the int/float default of 0, so the corruption range starts at zero rather
        /// than at a small positive value like most other minimums.
        /// </summary>
        public float minCorruptionPerCystPerSecond;
        public float maxCorruptionPerCystPerSecond = 20f;
        /// <summary>
        /// One of the few pairs whose lower bound is not 0 or 0.1: 3.5 to 15.5.
        /// </summary>
        public float minHearthRange = 3.5f;
        public float maxHearthRange = 15.5f;
        /// <summary>
        /// The arrays from here on are the data the Get/Contains methods search. Each lookup passes
        /// its array to its cache on every call, so entries are found by the name string they are
        /// asked for.
        /// </summary>
        public VillagerPerkModel[] villagersPerks;


        /// <summary>
        /// Recipe grades are kept apart from the recipes themselves and have no lookup method here.
        /// </summary>
        public RecipeGradeModel[] recipesGrades;
        /// <summary>
        /// recipes and the building-specific recipe arrays after it each have their own cache and
        /// Get method. A recipe name is looked up in the one array its method names; none of these
        /// methods falls back to another array.
        /// </summary>
        public RecipeModel[] recipes;
        public WorkshopRecipeModel[] workshopsRecipes;
        public BlightPostRecipeModel[] blightPostsRecipes;
        public CampRecipeModel[] campsRecipes;
        public GathererHutRecipeModel[] gatherersHutsRecipes;
        public MineRecipeModel[] minesRecipes;
        public CollectorRecipeModel[] collectorsRecipes;
        public RainCatcherRecipeModel[] rainCatchersRecipes;
        public FarmRecipeModel[] farmsRecipes;
        public InstitutionRecipeModel[] institutionRecipes;
        /// <summary>
        /// tags and decisionTags are separate arrays. Only tags has a lookup here (GetTag).
        /// </summary>
        public ModelTag[] tags;
        public DecisionTag[] decisionTags;
        /// <summary>
        /// A single good reference rather than an array, so it is not reached through GetGood
        /// unless it is also listed in Goods.
        /// </summary>
        public GoodModel tradeCurrency;
        /// <summary>
        /// Buildings, Relics, workshops, mines and Institutions are separate arrays. Only Buildings
        /// and Relics have lookups here, so a workshop, mine or institution is found by name only
        /// if it also appears in Buildings.
        /// </summary>
        public BuildingModel[] Buildings;
        public RelicModel[] Relics;
        public WorkshopModel[] workshops;
        public MineModel[] mines;
        public InstitutionModel[] Institutions;
        public BuildingCategoryModel[] BuildingCategories;
        public BuildingTagModel[] buildingsTags;
        public DecorationTier[] decorationsTiers;
        public HubTier[] hubsTiers;
        public BuildingPerkModel[] buildingsPerks;

        /// <summary>
        /// Races backs both GetRace and ContainsRace through racesCache.
        /// </summary>
        public RaceModel[] Races;
        public NeedModel[] Needs;
        public CartModel[] Carts;
        /// <summary>
        /// Held apart from Professions. GetProfessionModel searches only the Professions array, so
        /// it finds the default profession by name only if it is also listed there.
        /// </summary>
        public ProfessionModel DefaultProfession;
        public ProfessionModel[] Professions;

        public MetaCurrencyModel[] metaCurrencies;
        public WorldSealModel[] worldSeals;
        public ModifierModel[] modifiers;
        public WorldEventModel[] worldEvents;
        public ChallangeModifierModel[] challangeModifiers;
        public AscensionModifierModel[] ascensionModifiers;
        public FactionModel[] factions;
        /// <summary>
        /// Goods backs GetGood (both overloads), GetGoodIcon and ContainsGood through goodsCache.
        /// </summary>
        public GoodModel[] Goods;
        public GoodCategoryModel[] GoodsCategories;
        public NaturalResourceModel[] NaturalResources;
        public ResourceDepositModel[] ResourcesDeposits;
        public SpringModel[] Springs;
        public WaterModel[] Waters;
        public OreModel[] Ore;
        public ResolveEffectModel[] resolveEffects;
        public OrderModel[] orders;
        public OrderTierModel[] ordersTiers;
        public GoalModel[] goals;
        public LandPatchModel[] landPatches;
        public TraderModel[] traders;
        public EffectModel[] effects;
        public CycleEffectModel[] cycleEffects;
        public AltarEffectModel[] altarEffects;
        /// <summary>
        /// Seasonal effects are split across these two arrays. ContainsSeasonalEffect and
        /// GetSeasonalEffect look in both.
        /// </summary>
        public SimpleSeasonalEffectModel[] simpleSeasonalEffects;
        public ConditionalSeasonalEffectModel[] conditionalSeasonalEffects;
        public MetaRewardModel[] metaRewards;
        public CapitalUpgradeModel[] capitalUpgrades;
        public CapitalStructureModel[] capitalStructures;
        public IronmanUpgradesTier[] ironmanUpgradesTiers;
        /// <summary>
        /// defaultBiome and capitalBiome are single references. GetBiome and ContainsBiome search
        /// only the biomes array.
        /// </summary>
        public BiomeModel defaultBiome;
        public BiomeModel capitalBiome;
        public BiomeModel[] biomes;
        public DifficultyModel[] difficulties;
        /// <summary>
        /// maps is searched by GetMap through mapsCache, with the key given as a map name.
        /// </summary>
        public MapData[] maps;
        public WikiCategory[] wikiCategories;
        public WikiTopic[] wikiTopics;
        public MarketingNews[] marketingNews;
        public TwitchFactionModel[] twitchFactions;
        public TopicModel[] topics;
        public CornerstonesViewConfiguration[] cornerstonesViewConfigurations;

        /// <summary>
        /// Season-change display settings: a toggle plus two labels and a wiki topic reference. The
        /// labels are paired with the two seasonal-effect arrays by name.
        /// </summary>
        public bool seasonChangedPopupEnabled;
        public LabelModel simpleSeasonEffectsLabel;
        public LabelModel conditionalSeasonEffectsLabel;
        public WikiTopic seasonEffectsTopic;

        /// <summary>
        /// Sub-configuration assets start here. blueprintsConfigs is the one array among them and
        /// is looked up by GetBlueprintsConfig. The rest are single references reached directly
        /// through their fields.
        /// </summary>
        public BiomeBlueprintsConfig[] blueprintsConfigs;
        public UIConfig uiConfig;
        public TooltipsConfig tooltipsConfig;
        public TutorialsConfig tutorialsConfig;
        public OrdersConfig ordersConfig;
        public GoalsConfig goalsConfig;
        public MonitorsConfig monitorsConfig;
        public MetaConfig metaConfig;
        /// <summary>
        /// A second MetaConfig of the same type as metaConfig. Code picks one field or the other;
        /// nothing here selects between them.
        /// </summary>
        public MetaConfig ironmanMetaConfig;
        public EmbarkConfig embarkConfig;
        public WorldConfig worldConfig;
        public ResolveConfig resolveConfig;
        public ChallengeConfig challengeConfig;
        public AnalyticsConfig analyticsConfig;
        public NeedsConfig needsConfig;
        public VotingConfig votingConfig;
        public TipsConfig tipsConfig;
        public NewsConfig newsConfig;
        public LocaConfig locaConfig;
        public SavesSupportConfig savesSupportConfig;
        public ConditionsConfig conditionsConfig;
        public PlatformsConfig platformsConfig;
        public PluginsConfig pluginsConfig;
        public AltarConfig altarConfig;
        public TradeRoutesConfig tradeRoutesConfig;
        public HubsConfig hubsConfig;
        public BlightConfig blightConfig;
        public SeasonalEffectsGlobalConfig seasonalEffectsGlobalConfig;
        public CustomGameConfig customGameConfig;
        public RainpunkConfig rainpunkConfig;
        public LogisticConfig logisticConfig;
        public TwitchConfig twitchConfig;
        public GamesHistoryConfig gamesHistoryConfig;
        public SealsGameplayConfig sealsGameplayConfig;
        public IronmanConfig ironmanConfig;
        public DemoConfig demoConfig;

        /// <summary>
        /// The three numbers below are plain tunables; their units are not fixed by anything in
        /// this class.
        /// </summary>
        public float backButtonCooldown = .25f;

        /// <summary>
        /// autoSaveInterval defaults to 300 and tradesRoutesPaymentInterval to 600, so by default
        /// trade route payments come at half the rate of autosaves if both share a unit.
        /// </summary>
        public float autoSaveInterval = 300f;

        /// <summary>
        /// Reward colors, one per reward kind, all defaulting to white. A new asset shows every
        /// reward kind in the same color until each field is set in the inspector.
        /// </summary>
        public Color RewardColorRawGood = Color.white;
        public Color RewardColorGoodPerMin = Color.white;
        public Color RewardColorRawProduction = Color.white;
        public Color RewardColorBuildingProduction = Color.white;
        public Color RewardColorProfessionCapacity = Color.white;
        public Color RewardColorVillagers = Color.white;
        public Color RewardColorNewcomersRaceBonus = Color.white;
        public Color RewardColorBuildings = Color.white;
        public Color RewardColorPositiveResolveEffect = Color.white;
        public Color RewardColorWorkplacePerk = Color.white;
        public Color RewardColorNeedPerk = Color.white;
        public Color RewardColorNegativeResolveEffect = Color.white;
        public Color RewardColorPositiveReputation = Color.white;
        public Color RewardColorReputationPenalty = Color.white;
        public Color RewardColorPauseBlock = Color.white;
        public Color RewardColorProductionSpeed = Color.white;
        public Color RewardColorFuelRate = Color.white;
        public Color RewardColorVillagerSpeed = Color.white;
        public Color RewardColorNewYearEffectMultiplayer = Color.white;
        public Color RewardColorBuildingsStorageCapacity = Color.white;
        /// <summary>
        /// Spelled RewardsColor rather than RewardColor, so a search for the RewardColor prefix
        /// misses this field.
        /// </summary>
        public Color RewardsColorGrassAmount = Color.white;
        public Color RewardColorSeasonLength = Color.white;
        public Color RewardColorComposite = Color.white;
        public Color RewardColorGladeInfo = Color.white;
        public Color RewardColorRecipe = Color.white;
        public Color RewardColorCloning = Color.white;
        public Color RewardColorExplosion = Color.white;
        public Color RewardColorMerchantsReproach = Color.white;
        public Color RewardColorVillagersDeath = Color.white;
        public Color RewardColorReplaceBuilding = Color.white;
        public Color RewardColorDepositsCharges = Color.white;
        public Color RewardColorResolveToReputationRate = Color.white;
        /// <summary>
        /// Common positive and negative colors for reward kinds without a dedicated field above.
        /// </summary>
        public Color RewardColorCommonPositive = Color.white;
        public Color RewardColorCommonNegative = Color.white;

        /// <summary>
        /// Glade colors, also all white by default, one per glade kind, with a separate field for
        /// the dangerous variant of a threat glade.
        /// </summary>
        public Color DepositGladeColor = Color.white;
        public Color SpringGladeColor = Color.white;
        public Color OreGladeColor = Color.white;
        public Color RewardGladeColor = Color.white;
        public Color ThreatGladeColor = Color.white;
        public Color DangerousThreatGladeColor = Color.white;
        /// <summary>
        /// Default 0.2; a plain float with no bound paired with it.
        /// </summary>
        public float GladesIndicatorHidingSpeed = .2f;

        /// <summary>
        /// Both refund switches default to true, so a new asset refunds on removal of both
        /// constructions and finished buildings unless turned off.
        /// </summary>
        public bool RefundRemovedConstruction = true;
        public bool RefundRemovedBuilding = true;

        public float tradesRoutesPaymentInterval = 600f;

        /// <summary>
        /// A single upper value of 100 with no min partner.
        /// </summary>
        public int maxProductionLimit = 100;

        /// <summary>
        /// The caches are readonly, so Unity's serializer skips them. They are never written to the
        /// asset and each loaded instance builds its own at run time. Each cache is paired with
        /// exactly one array, and the methods below always pass that same array in.
        /// </summary>
        private readonly ModelCache<GoodModel> goodsCache = new ModelCache<GoodModel>();
        private readonly ModelCache<RaceModel> racesCache = new ModelCache<RaceModel>();
        private readonly ModelCache<CartModel> cartsCache = new ModelCache<CartModel>();
        private readonly ModelCache<ProfessionModel> professionsCache = new ModelCache<ProfessionModel>();
        private readonly ModelCache<NaturalResourceModel> naturalResourcesCache = new ModelCache<NaturalResourceModel>();
        private readonly ModelCache<ResourceDepositModel> resourcesDepositsCache = new ModelCache<ResourceDepositModel>();
        private readonly ModelCache<SpringModel> springsCache = new ModelCache<SpringModel>();
        private readonly ModelCache<BuildingModel> buildingsCache = new ModelCache<BuildingModel>();
        private readonly ModelCache<RelicModel> relicsCache = new ModelCache<RelicModel>();
        private readonly ModelCache<OreModel> oreCache = new ModelCache<OreModel>();
        private readonly ModelCache<OrderModel> ordersCache = new ModelCache<OrderModel>();
        private readonly ModelCache<OrderTierModel> ordersTiersCache = new ModelCache<OrderTierModel>();
        private readonly ModelCache<ResolveEffectModel> resolveEffectsCache = new ModelCache<ResolveEffectModel>();
        private readonly ModelCache<EffectModel> effectsCache = new ModelCache<EffectModel>();
        private readonly ModelCache<CycleEffectModel> cycleEffectsCache = new ModelCache<CycleEffectModel>();
        private readonly ModelCache<SimpleSeasonalEffectModel> simpleSeasonalEffectsCache = new ModelCache<SimpleSeasonalEffectModel>();
        private readonly ModelCache<ConditionalSeasonalEffectModel> conditionalSeasonalEffectCache = new ModelCache<ConditionalSeasonalEffectModel>();
        private readonly ModelCache<TraderModel> tradersCache = new ModelCache<TraderModel>();
        private readonly ModelCache<MapData> mapsCache = new ModelCache<MapData>();
        private readonly ModelCache<BiomeModel> biomesCache = new ModelCache<BiomeModel>();
        private readonly ModelCache<LandPatchModel> landPatchesCache = new ModelCache<LandPatchModel>();
        private readonly ModelCache<MetaRewardModel> metaRewardsCache = new ModelCache<MetaRewardModel>();
        private readonly ModelCache<CapitalUpgradeModel> capitalUpgradesCache = new ModelCache<CapitalUpgradeModel>();
        private readonly ModelCache<CapitalStructureModel> capitalStructuresCache = new ModelCache<CapitalStructureModel>();
        private readonly ModelCache<RecipeModel> recipesCache = new ModelCache<RecipeModel>();
        private readonly ModelCache<WorkshopRecipeModel> workshopsRecipesCache = new ModelCache<WorkshopRecipeModel>();
        private readonly ModelCache<BlightPostRecipeModel> blightPostsRecipesCache = new ModelCache<BlightPostRecipeModel>();
        private readonly ModelCache<CampRecipeModel> campsRecipesCache = new ModelCache<CampRecipeModel>();
        private readonly ModelCache<GathererHutRecipeModel> gatherersHutsRecipesCache = new ModelCache<GathererHutRecipeModel>();
        private readonly ModelCache<MineRecipeModel> minesRecipesCache = new ModelCache<MineRecipeModel>();
        private readonly ModelCache<CollectorRecipeModel> collectorsRecipesCache = new ModelCache<CollectorRecipeModel>();
        private readonly ModelCache<RainCatcherRecipeModel> rainCatchersRecipesCache = new ModelCache<RainCatcherRecipeModel>();
        private readonly ModelCache<FarmRecipeModel> farmsRecipesCache = new ModelCache<FarmRecipeModel>();
        private readonly ModelCache<InstitutionRecipeModel> institutionRecipesCache = new ModelCache<InstitutionRecipeModel>();
        private readonly ModelCache<BuildingTagModel> buildingsTagsCache = new ModelCache<BuildingTagModel>();
        private readonly ModelCache<VillagerPerkModel> villagersPerksCache = new ModelCache<VillagerPerkModel>();
        private readonly ModelCache<GoalModel> goalsCache = new ModelCache<GoalModel>();
        private readonly ModelCache<MetaCurrencyModel> metaCurrenciesCache = new ModelCache<MetaCurrencyModel>();
        private readonly ModelCache<WorldSealModel> worldSealsCache = new ModelCache<WorldSealModel>();
        private readonly ModelCache<ModifierModel> modifiersCache = new ModelCache<ModifierModel>();
        private readonly ModelCache<ChallangeModifierModel> challangeModifiersCache = new ModelCache<ChallangeModifierModel>();
        private readonly ModelCache<WorldEventModel> worldEventsCache = new ModelCache<WorldEventModel>();
        private readonly ModelCache<FactionModel> factionsCache = new ModelCache<FactionModel>();
        private readonly ModelCache<WikiCategory> wikiCategoriesCache = new ModelCache<WikiCategory>();
        private readonly ModelCache<WikiTopic> wikiTopicsCache = new ModelCache<WikiTopic>();
        private readonly ModelCache<DifficultyModel> difficultiesCache = new ModelCache<DifficultyModel>();
        private readonly ModelCache<AltarEffectModel> altarEffectsCache = new ModelCache<AltarEffectModel>();
        private readonly ModelCache<DecorationTier> decorationsTiersCache = new ModelCache<DecorationTier>();
        /// <summary>
        /// The blueprints cache is keyed against blueprintsConfigs, the only sub-config array with
        /// a lookup.
        /// </summary>
        private readonly ModelCache<BiomeBlueprintsConfig> blueprintsConfigsCache = new ModelCache<BiomeBlueprintsConfig>();
        private readonly ModelCache<WaterModel> watersCache = new ModelCache<WaterModel>();
        private readonly ModelCache<ModelTag> tagsCache = new ModelCache<ModelTag>();
        private readonly ModelCache<BuildingPerkModel> buildingsPerksCache = new ModelCache<BuildingPerkModel>();
        private readonly ModelCache<CornerstonesViewConfiguration> cornerstonesViewConfigurationCache = new ModelCache<CornerstonesViewConfiguration>();
        private readonly ModelCache<TopicModel> topicsCache = new ModelCache<TopicModel>();

        /// <summary>
        /// Each Contains/Get pair shares one cache and one array, so a name that Contains accepts
        /// is looked up by Get in the same place.
        /// </summary>
        public bool ContainsOrder(string order) => ordersCache.Contains(orders, order);
        public bool ContainsBuilding(string building) => buildingsCache.Contains(Buildings, building);
        public ModelTag GetTag(string model) => tagsCache.Get(tags, model);
        public ProfessionModel GetProfessionModel(string profession) => professionsCache.Get(Professions, profession);
        /// <summary>
        /// Forwards good.name to the string overload, so lookups by Good and by name share
        /// goodsCache and the Goods array.
        /// </summary>
        public GoodModel GetGood(Good good) => GetGood(good.name);
        public GoodModel GetGood(string goodName) => goodsCache.Get(Goods, goodName);
        /// <summary>
        /// Goes through GetGood and reads icon from the returned model.
        /// </summary>
        public Sprite GetGoodIcon(string goodName) => GetGood(goodName).icon;
        public bool ContainsGood(string goodName) => goodsCache.Contains(Goods, goodName);
        public bool ContainsRace(string raceName) => racesCache.Contains(Races, raceName);
        public RaceModel GetRace(string raceName) => racesCache.Get(Races, raceName);
        public CartModel GetCart(string model) => cartsCache.Get(Carts, model);
        public NaturalResourceModel GetNaturalResource(string resourceName) => naturalResourcesCache.Get(NaturalResources, resourceName);
        public bool HaveNaturalResource(string resourceName) => naturalResourcesCache.Contains(NaturalResources, resourceName);
        public ResourceDepositModel GetResourceDeposit(string resourceName) => resourcesDepositsCache.Get(ResourcesDeposits, resourceName);
        public SpringModel GetSpring(string model) => springsCache.Get(Springs, model);
        public BuildingModel GetBuilding(string modelName) => buildingsCache.Get(Buildings, modelName);
        public RelicModel GetRelic(string modelName) => relicsCache.Get(Relics, modelName);
        public OreModel GetOre(string modelName) => oreCache.Get(Ore, modelName);
        public OrderModel GetOrder(string modelName) => ordersCache.Get(orders, modelName);
        public OrderTierModel GetOrderTier(string modelName) => ordersTiersCache.Get(ordersTiers, modelName);
        public bool ContainsTrader(string modelName) => tradersCache.Contains(traders, modelName);
        public TraderModel GetTrader(string modelName) => tradersCache.Get(traders, modelName);
        public ResolveEffectModel GetResolveEffect(string modelName) => resolveEffectsCache.Get(resolveEffects, modelName);
        public bool ContainsEffect(string modelName) => effectsCache.Contains(effects, modelName);
        public EffectModel GetEffect(string modelName) => effectsCache.Get(effects, modelName);
        public bool ContainsCycleEffect(string modelName) => cycleEffectsCache.Contains(cycleEffects, modelName);
        public CycleEffectModel GetCycleEffect(string modelName) => cycleEffectsCache.Get(cycleEffects, modelName);
        public MapData GetMap(string mapName) => mapsCache.Get(maps, mapName);
        public bool ContainsBiome(string modelName) => biomesCache.Contains(biomes, modelName);
        public BiomeModel GetBiome(string modelName) => biomesCache.Get(biomes, modelName);
        public LandPatchModel GetLandPatch(string landPatchName) => landPatchesCache.Get(landPatches, landPatchName);
        public MetaRewardModel GetMetaReward(string modelName) => metaRewardsCache.Get(metaRewards, modelName);
        public bool ContainsMetaReward(string modelName) => metaRewardsCache.Contains(metaRewards, modelName);
        public CapitalUpgradeModel GetCapitalUpgrade(string modelName) => capitalUpgradesCache.Get(capitalUpgrades, modelName);
        public bool ContainsCapitalUpgrade(string modelName) => capitalUpgradesCache.Contains(capitalUpgrades, modelName);
        public CapitalStructureModel GetCapitalStructure(string modelName) => capitalStructuresCache.Get(capitalStructures, modelName);
        public bool ContainsCapitalStructure(string modelName) => capitalStructuresCache.Contains(capitalStructures, modelName);
        public RecipeModel GetRecipe(string modelName) => recipesCache.Get(recipes, modelName);
        public WorkshopRecipeModel GetWorkshopRecipe(string modelName) => workshopsRecipesCache.Get(workshopsRecipes, modelName);
        public BlightPostRecipeModel GetBlightPostRecipe(string modelName) => blightPostsRecipesCache.Get(blightPostsRecipes, modelName);
        public CampRecipeModel GetCampRecipe(string modelName) => campsRecipesCache.Get(campsRecipes, modelName);
        public GathererHutRecipeModel GetGathererHutRecipe(string modelName) => gatherersHutsRecipesCache.Get(gatherersHutsRecipes, modelName);
        public MineRecipeModel GetMineRecipe(string modelName) => minesRecipesCache.Get(minesRecipes, modelName);
        public CollectorRecipeModel GetCollectorRecipe(string modelName) => collectorsRecipesCache.Get(collectorsRecipes, modelName);
        public RainCatcherRecipeModel GetRainCatcherRecipe(string modelName) => rainCatchersRecipesCache.Get(rainCatchersRecipes, modelName);
        public FarmRecipeModel GetFarmRecipe(string modelName) => farmsRecipesCache.Get(farmsRecipes, modelName);
        public InstitutionRecipeModel GetInstitutionRecipe(string modelName) => institutionRecipesCache.Get(institutionRecipes, modelName);
        public BuildingTagModel GetBuildingTag(string modelName) => buildingsTagsCache.Get(buildingsTags, modelName);
        public VillagerPerkModel GetVillagerPerk(string modelName) => villagersPerksCache.Get(villagersPerks, modelName);
        public bool ContainsGoal(string modelName) => goalsCache.Contains(goals, modelName);
        public GoalModel GetGoal(string modelName) => goalsCache.Get(goals, modelName);
        public bool ContainsMetaCurrency(string modelName) => metaCurrenciesCache.Contains(metaCurrencies, modelName);
        public MetaCurrencyModel GetMetaCurrency(string modelName) => metaCurrenciesCache.Get(metaCurrencies, modelName);
        public bool ContainsWorldEvent(string modelName) => worldEventsCache.Contains(worldEvents, modelName);
        public WorldEventModel GetWorldEvent(string modelName) => worldEventsCache.Get(worldEvents, modelName);
        public bool ContainsModifier(string modelName) => modifiersCache.Contains(modifiers, modelName);
        public ModifierModel GetModifier(string modelName) => modifiersCache.Get(modifiers, modelName);
        /// <summary>
        /// Challenge modifiers have a Get but no Contains method here, unlike modifiers just above.
        /// </summary>
        public ChallangeModifierModel GetChallangeModifier(string modelName) => challangeModifiersCache.Get(challangeModifiers, modelName);
        public bool ContainsSeal(string modelName) => worldSealsCache.Contains(worldSeals, modelName);
        public WorldSealModel GetWorldSeal(string modelName) => worldSealsCache.Get(worldSeals, modelName);
        public bool ContainsFaction(string modelName) => factionsCache.Contains(factions, modelName);
        public FactionModel GetFaction(string modelName) => factionsCache.Get(factions, modelName);
        public WikiCategory GetWikiCategory(string modelName) => wikiCategoriesCache.Get(wikiCategories, modelName);
        public WikiTopic GetWikiTopic(string modelName) => wikiTopicsCache.Get(wikiTopics, modelName);
        public bool ContainsWikiTopic(string modelName) => wikiTopicsCache.Contains(wikiTopics, modelName);
        public DifficultyModel GetDifficulty(string modelName) => difficultiesCache.Get(difficulties, modelName);
        public AltarEffectModel GetAltarEffect(string modelName) => altarEffectsCache.Get(altarEffects, modelName);
        public bool ContainsAltarEffect(string modelName) => altarEffectsCache.Contains(altarEffects, modelName);
        public DecorationTier GetDecorationTier(string modelName) => decorationsTiersCache.Get(decorationsTiers, modelName);
        public bool ContainsSimpleSeasonalEffect(string modelName) => simpleSeasonalEffectsCache.Contains(simpleSeasonalEffects, modelName);
        public SimpleSeasonalEffectModel GetSimpleSeasonalEffect(string modelName) => simpleSeasonalEffectsCache.Get(simpleSeasonalEffects, modelName);
        public bool ContainsConditionalSeasonalEffect(string modelName) => conditionalSeasonalEffectCache.Contains(conditionalSeasonalEffects, modelName);
        public ConditionalSeasonalEffectModel GetConditionalSeasonalEffect(string modelName) => conditionalSeasonalEffectCache.Get(conditionalSeasonalEffects, modelName);

        /// <summary>
        /// Checks the simple set first. Because || stops on the first true result, the conditional
        /// cache is queried only when the name is not among the simple effects.
        /// </summary>
        public bool ContainsSeasonalEffect(string modelName) =>
            ContainsSimpleSeasonalEffect(modelName) || ContainsConditionalSeasonalEffect(modelName);

        /// <summary>
        /// Picks the source by the same simple-first order. A name present in simpleSeasonalEffects
        /// returns the simple model even if the conditional array also holds that name. Any other
        /// name, including one in neither array, goes to GetConditionalSeasonalEffect, and the
        /// result is whatever that lookup gives.
        /// </summary>
        public ISeasonalEffectModel GetSeasonalEffect(string modelName) =>
            ContainsSimpleSeasonalEffect(modelName)
                ? GetSimpleSeasonalEffect(modelName)
                : GetConditionalSeasonalEffect(modelName);

        public BiomeBlueprintsConfig GetBlueprintsConfig(string modelName) => blueprintsConfigsCache.Get(blueprintsConfigs, modelName);
        public WaterModel GetWater(string modelName) => watersCache.Get(Waters, modelName);
        public BuildingPerkModel GetBuildingPerk(string modelName) => buildingsPerksCache.Get(buildingsPerks, modelName);
        /// <summary>
        /// Looked up against cornerstonesViewConfigurations, the array matching
        /// CornerstonesViewConfigurationPath.
        /// </summary>
        public CornerstonesViewConfiguration GetCornerstonesViewConfiguration(string modelName) => cornerstonesViewConfigurationCache.Get(cornerstonesViewConfigurations, modelName);
        public bool ContainsTopic(string modelName) => topicsCache.Contains(topics, modelName);
        public TopicModel GetTopic(string modelName) => topicsCache.Get(topics, modelName);

        public void SetUpContent()
        {

        }

        /// <summary>
        /// For the editor helpers: there is no asset database here, so this is the settings asset
        /// that the running controller holds, set up first when asked.
        /// </summary>
        public static Settings LoadEditorSettings(bool setUpContent = true)
        {
            // Reads the instance through MainController.Instance, so that must already yield an
            // object. The returned reference is the one the property gives at call time and is not
            // copied here.
            var settings = MainController.Instance.Settings;
            // With the default argument true, SetUpContent runs on that instance before it is
            // returned. Passing false returns it untouched.
            if (setUpContent)
                settings.SetUpContent();
            // Returns the same object the controller holds, so anything an editor helper changes
            // on it is visible through MainController.Instance.Settings as well.
            return settings;
        }
    }
}
