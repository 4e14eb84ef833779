namespace Rendania.Services
{
    /// <summary>
    /// Meta-level counterpart to IGameServices for services that span settlements.
    /// </summary>
    public interface IMetaServices
    {
        /// <summary>
        /// True once Load has finished.
        /// </summary>
        bool Loaded { get; }
        
        /// <summary>
        /// Basically the constructor of all Meta's services. This should construct every service and do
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
        void AddInitCallback(System.Action onComplete);
        
        /// <summary>
        /// Each getter is only meaningful after CreateServices has run.
        /// </summary>
        IMetaStateService MetaStateService { get; }
        IAnalyticsService AnalyticsService { get; }
        IGameSaveService GameSaveService { get; }
        /// <summary>
        /// Meta perks can change limits and feature switches read inside settlements.
        /// </summary>
        IMetaPerksService MetaPerksService { get; }
        IMetaConditionsService MetaConditionsService { get; }
        IMetaEconomyService MetaEconomyService { get; }
        ITutorialService TutorialService { get; }
        IWorldStateService WorldStateService { get; }
        IGoalsService GoalsService { get; }
        ISavesSupportService SavesSupportService { get; }
        IStaticRecipesService StaticRecipesService { get; }
        /// <summary>
        /// Other meta services may rely on IdentityService being ready.
        /// </summary>
        IIdentityService IdentityService { get; }
        IDailyService DailyService { get; }
        IAchivsService AchivsService { get; }
        ICustomGamesService CustomGamesService { get; }
        /// <summary>
        /// Keep this list in step with the implementation's CreateServices.
        /// </summary>
        IIronmanService IronmanService { get; }
    }
}
