namespace Rendania.Services
{
    // This interface is a requirement of ServiceLocator pattern implementation. Don't remove it.
    // Load and Destroy methods are not necessary, they are supplementary methods for the owner.
    public interface IGameServices
    {
        // Requirement! Tells whether all game services are initialized. Return 'true' if you don't
        // want to use any loading in the game processes.
        bool Loaded { get; }

        /// <summary>
        /// Basically the constructor of all Game's services. This should construct every service and do
        /// NO MORE than that! Don't add any observables here, don't add any methods, don't load anything
        /// from anywhere - only hard code atomic instances assigning.
        /// However, if the service implements ILifeSpan you should register it here.
        /// </summary>
        void CreateServices();

        /// <summary>
        /// Initialises all game's services. This is the main method that is called after other components
        /// (or even other objects) are already initialized - we can treat them as dependencies.
        /// Adding observables, auto saving etc. to any service touched here is valid.
        /// This is the part that should be extensively used.
        /// </summary>
        Cysharp.Threading.Tasks.UniTask Load();

        /// <summary>
        /// Final place for uninitialising the game's services. Avoid using this method, only time when
        /// we want to use this is when any service has some kind of values stored globally and should
        /// be removed only when exiting the game.
        /// </summary>
        void Destroy();
        
        /// <summary>
        /// If we perform Load() with a delay, we may want to use this method to add a callback for loading the scene.
        /// E.g. we don't want to show Main Meny before all services has been loaded.
        /// </summary>
        void AddLoadingCallback(System.Action onComplete);

        // List of public properties for accessing the services
        IMapService MapService { get; }
        /// <summary>
        /// Services below follow the order they are listed in; each getter is only meaningful after
        /// CreateServices has run.
        /// </summary>
        IVillagersService VillagersService { get; }
        IItemsPoolService ItemsPoolService { get; }
        IBuildingsService BuildingsService { get; }
        IBuildingsFinderService BuildingsFinderService { get; }
        IRoadsService RoadsService { get; }
        /// <summary>
        /// Input handling shared with the meta layer goes through IInputService; this one covers
        /// settlement-specific input.
        /// </summary>
        IGameInputService GameInputService { get; }
        IStorageService StorageService { get; }
        INewsService NewsService { get; }
        IGoodsService GoodsService { get; }
        IStateService StateService { get; }
        IStatsService StatsService { get; }
        IModeService ModeService { get; }
        IEffectsService EffectsService { get; }
        IGameTimeService GameTimeService { get; }
        ICalendarService CalendarService { get; }
        IMapGenerationService MapGenerationService { get; }
        IResolveService ResolveService { get; }
        IGameService GameService { get; }
        IOrdersService OrdersService { get; }
        IResourcesService ResourcesService { get; }
        IDepositsService DepositsService { get; }
        ISpringsService SpringsService { get; }
        IGladesService GladesService { get; }
        IConstructionService ConstructionService { get; }
        /// <summary>
        /// Unlike most services here, IHUDService is not an IGameService, so it carries no
        /// settlement lifecycle of its own.
        /// </summary>
        IHUDService HUDService { get; }
        IPerksService PerksService { get; }
        IProgressScoreService ProgressScoreService { get; }
        ITradeService TradeService { get; }
        IGameBlackboardService GameBlackboardService { get; }
        /// <summary>
        /// Monitors are exposed only as an IService, not an IGameService.
        /// </summary>
        IMonitorsService MonitorsService { get; }
        IGameContentService GameContentService { get; }
        IGameAnalyticsService GameAnalyticsService { get; }
        IReputationService ReputationService { get; }
        IBiomeService BiomeService { get; }
        IStorageLimitsService StorageLimitsService { get; }
        ITradeRoutesService TradeRoutesService { get; }
        IFireService FireService { get; }
        IReputationRewardsService ReputationRewardsService { get; }
        IGameGoalsService GameGoalsService { get; }
        ISeasonEffectsService SeasonEffectsService { get; }
        IProductionService ProductionService { get; }
        IRecipesService RecipesService { get; }
        IWorkplacesService WorkplacesService { get; }
        IPoolService PoolService { get; }
        INewcomersService NewcomersService { get; }
        IOreService OreService { get; }
        INeedsService NeedsService { get; }
        ITrendsService TrendsService { get; }
        ITimeScaleService TimeScaleService { get; }
        IHostilityService HostilityService { get; }
        IFitnessService FitnessService { get; }
        IDecorationsService DecorationsService { get; }
        IInstitutionsService InstitutionsService { get; }
        IRacesService RacesService { get; }
        IWorkshopsService WorkshopsService { get; }
        ICornerstonesService CornerstonesService { get; }
        IAltarService AltarService { get; }
        IHousingService HousingService { get; }
        IBlightService BlightService { get; }
        ICartsService CartsService { get; }
        IRelicsService RelicsService { get; }
        IConditionsService ConditionsService { get; }
        IRainpunkService RainpunkService { get; }
        /// <summary>
        /// Lives in its own namespace, so it is fully qualified here.
        /// </summary>
        Rendania.Services.Twitch.ITwitchChatGameService TwitchChatGameService { get; }
        IHearthService HearthService { get; }
        IGameSealService GameSealService { get; }
        IPaymentsService PaymentsService { get; }
        IBackgroundEffectsService BackgroundEffectsService { get; }
        /// <summary>
        /// Keep this list in step with the implementation's CreateServices, or the getter returns
        /// an unassigned service.
        /// </summary>
        IStoragePrefsService StoragePrefsService { get; }
    }
}
