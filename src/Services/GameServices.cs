/*
 * Creates one instance of each in-game service, exposes each through a typed property and keeps
 * them in a list that drives loading and teardown. The expected sequence is CreateServices, then
 * Load, which awaits a ServicesLoader over the list and then calls LoadingCompleted; Destroy later
 * calls OnDestroy on each listed service. Work that needs loaded services is registered through
 * AddLoadingCallback, which either queues it until LoadingCompleted or runs it at once if loading
 * has already finished.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Rendania.View.Rainpunk;
using Rendania.Services.Twitch;

namespace Rendania.Services
{
	/// <summary>
	/// Contract for the game-session service registry; the implementation below assigns the
	/// properties only inside CreateServices, so reading them earlier gives null.
	/// </summary>
	public interface IGameServices
	{
		/// <summary>
		/// Becomes true inside LoadingCompleted and is never reset by the implementation below, not
		/// even by Destroy.
		/// </summary>
		bool Loaded { get; }
		IMapService MapService { get; }
		IVillagersService VillagersService { get; }
		IItemsPoolService ItemsPoolService { get; }
		IBuildingsService BuildingsService { get; }
		IBuildingsFinderService BuildingsFinderService { get; }
		IRoadsService RoadsService { get; }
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
		IHUDService HUDService { get; }
		IPerksService PerksService { get; }
		IProgressScoreService ProgressScoreService { get; }
		ITradeService TradeService { get; }
		IGameBlackboardService GameBlackboardService { get; }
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
		ITwitchChatGameService TwitchChatGameService { get; }

		IHearthService HearthService { get; }
		IGameSealService GameSealService { get; }
		IPaymentsService PaymentsService { get; }

		IBackgroundEffectsService BackgroundEffectsService { get; }
		IStoragePrefsService StoragePrefsService { get; }
		/// <summary>
		/// Must run before Load, since Load works on the list that this call fills.
		/// </summary>
		void CreateServices();
		/// <summary>
		/// Completes after every listed service has loaded and the queued loading callbacks have
		/// run, since those run synchronously inside LoadingCompleted.
		/// </summary>
		UniTask Load();
		/// <summary>
		/// Public, so it can be called directly; the implementation sets Loaded and runs the queued
		/// callbacks each time it is called.
		/// </summary>
		void LoadingCompleted();
		/// <summary>
		/// Callers may add before or after loading; which of the two applies decides whether the
		/// callback is queued or run immediately.
		/// </summary>
		void AddLoadingCallback(Action callback);
		void Destroy();
	}

	public class GameServices : IGameServices
	{
		/// <summary>
		/// Filled in creation order by CreateServices; Load passes this list to ServicesLoader and
		/// Destroy walks it front to back.
		/// </summary>
		private readonly List<IService> allServices = new List<IService>();
		/// <summary>
		/// Multicast delegate built with +=; it keeps every queued callback after invocation, so
		/// each further LoadingCompleted call runs all of them again.
		/// </summary>
		private Action loadingCallback;
		
		/// <summary>
		/// Private setter: only LoadingCompleted turns this on.
		/// </summary>
		public bool Loaded { get; private set; }
		
		/// <summary>
		/// All service properties have private setters, so from outside they are read-only and
		/// change only through CreateServices.
		/// </summary>
		public IMapService MapService { get; private set; }
		public IVillagersService VillagersService { get; private set; }
		public IItemsPoolService ItemsPoolService { get; private set; }
		public IBuildingsService BuildingsService { get; private set; }
		public IBuildingsFinderService BuildingsFinderService { get; private set; }
		public IRoadsService RoadsService { get; private set; }
		public IGameInputService GameInputService { get; private set; }
		public IStorageService StorageService { get; private set; }
		public INewsService NewsService { get; private set; }
		public IGoodsService GoodsService { get; private set; }
		public IStateService StateService { get; private set; }
		public IStatsService StatsService { get; private set; }
		public IModeService ModeService { get; private set; }
		public IEffectsService EffectsService { get; private set; }
		public IGameTimeService GameTimeService { get; private set; }
		public ICalendarService CalendarService { get; private set; }
		public IMapGenerationService MapGenerationService { get; private set; }
		public IResolveService ResolveService { get; private set; }
		public IGameService GameService { get; private set; }
		public IOrdersService OrdersService { get; private set; }
		public IResourcesService ResourcesService { get; private set; }
		public IDepositsService DepositsService { get; private set; }
		public ISpringsService SpringsService { get; private set; }
		public IGladesService GladesService { get; private set; }
		public IConstructionService ConstructionService { get; private set; }
		public IHUDService HUDService { get; private set; }
		public IPerksService PerksService { get; private set; }
		public IProgressScoreService ProgressScoreService { get; private set; }
		public ITradeService TradeService { get; private set; }
		public IGameBlackboardService GameBlackboardService { get; private set; }
		public IMonitorsService MonitorsService { get; private set; }
		public IGameContentService GameContentService { get; private set; }
		public IGameAnalyticsService GameAnalyticsService { get; private set; }
		public IReputationService ReputationService { get; private set; }
		public IBiomeService BiomeService { get; private set; }
		public IStorageLimitsService StorageLimitsService { get; private set; }
		public ITradeRoutesService TradeRoutesService { get; private set; }
		public IFireService FireService { get; private set; }
		public IReputationRewardsService ReputationRewardsService { get; private set; }
		public IGameGoalsService GameGoalsService { get; private set; }
		public ISeasonEffectsService SeasonEffectsService { get; private set; }
		public IProductionService ProductionService { get; private set; }
		public IRecipesService RecipesService { get; private set; }
		public IWorkplacesService WorkplacesService { get; private set; }
		public IPoolService PoolService { get; private set; }
		public INewcomersService NewcomersService { get; private set; }
		public IOreService OreService { get; private set; }
		public INeedsService NeedsService { get; private set; }
		public ITrendsService TrendsService { get; private set; }
		public ITimeScaleService TimeScaleService { get; private set; }
		public IHostilityService HostilityService { get; private set; }
		public IFitnessService FitnessService { get; private set; }
		public IDecorationsService DecorationsService { get; private set; }
		public IInstitutionsService InstitutionsService { get; private set; }
		public IRacesService RacesService { get; private set; }
		public IWorkshopsService WorkshopsService { get; private set; }
		public ICornerstonesService CornerstonesService { get; private set; }
		public IAltarService AltarService { get; private set; }
		public IHousingService HousingService { get; private set; }
		public IBlightService BlightService { get; private set; }
		public ICartsService CartsService { get; private set; }
		public IRelicsService RelicsService { get; private set; }
		public IConditionsService ConditionsService { get; private set; }
		public IRainpunkService RainpunkService { get; private set; }
		public ITwitchChatGameService TwitchChatGameService { get; private set; }
		public IHearthService HearthService { get; private set; }
		public IGameSealService GameSealService { get; private set; }
		public IPaymentsService PaymentsService{ get; private set; }
		public IBackgroundEffectsService BackgroundEffectsService { get; private set; }
		public IStoragePrefsService StoragePrefsService { get; private set; }

		/// <summary>
		/// Each service is assigned to its property and then added to allServices, so the property
		/// and the list entry are the same instance. A service that is assigned but not added is
		/// reachable through its property yet skipped by Load and Destroy; one added without a
		/// property is loaded and destroyed but not reachable through this registry. Calling this
		/// twice assigns fresh instances to the properties while the list keeps the first set as
		/// well.
		/// </summary>
		public void CreateServices()
		{
			// GameTimeService is created first, so it is also first in allServices and first to
			// get OnDestroy in Destroy.
			GameTimeService = new GameTimeService();
			allServices.Add(GameTimeService);

			MapService = new MapService();
			allServices.Add(MapService);

			VillagersService = new VillagersService();
			allServices.Add(VillagersService);

			ItemsPoolService = new ItemsPoolService();
			allServices.Add(ItemsPoolService);

			BuildingsService = new BuildingsService();
			allServices.Add(BuildingsService);

			BuildingsFinderService = new BuildingsFinderService();
			allServices.Add(BuildingsFinderService);

			RoadsService = new RoadsService();
			allServices.Add(RoadsService);

			GameInputService = new GameInputService();
			allServices.Add(GameInputService);

			StorageService = new StorageService();
			allServices.Add(StorageService);

			NewsService = new NewsService();
			allServices.Add(NewsService);

			GoodsService = new GoodsService();
			allServices.Add(GoodsService);

			StateService = new StateService();
			allServices.Add(StateService);
			
			StatsService = new StatsService();
			allServices.Add(StatsService);

			ModeService = new ModeService();
			allServices.Add(ModeService);

			EffectsService = new EffectsService();
			allServices.Add(EffectsService);

			CalendarService = new CalendarService();
			allServices.Add(CalendarService);

			MapGenerationService = new MapGenerationService();
			allServices.Add(MapGenerationService);

			ResolveService = new ResolveService();
			allServices.Add(ResolveService);

			OrdersService = new OrdersService();
			allServices.Add(OrdersService);

			ResourcesService = new ResourcesService();
			allServices.Add(ResourcesService);

			DepositsService = new DepositsService();
			allServices.Add(DepositsService);

			SpringsService = new SpringsService();
			allServices.Add(SpringsService);

			GladesService = new GladesService();
			allServices.Add(GladesService);

			ConstructionService = new ConstructionService();
			allServices.Add(ConstructionService);

			HUDService = new HUDService();
			allServices.Add(HUDService);

			PerksService = new PerksService();
			allServices.Add(PerksService);

			ProgressScoreService = new ProgressScoreService();
			allServices.Add(ProgressScoreService);

			TradeService = new TradeService();
			allServices.Add(TradeService);

			GameBlackboardService = new GameBlackboardService();
			allServices.Add(GameBlackboardService);

			MonitorsService = new MonitorsService();
			allServices.Add(MonitorsService);

			GameContentService = new GameContentService();
			allServices.Add(GameContentService);

			GameAnalyticsService = new GameAnalyticsService();
			allServices.Add(GameAnalyticsService);

			ReputationService = new ReputationService();
			allServices.Add(ReputationService);

			BiomeService = new BiomeService();
			allServices.Add(BiomeService);

			StorageLimitsService = new StorageLimitsService();
			allServices.Add(StorageLimitsService);

			TradeRoutesService = new TradeRoutesService();
			allServices.Add(TradeRoutesService);

			FireService = new FireService();
			allServices.Add(FireService);

			ReputationRewardsService = new ReputationRewardsService();
			allServices.Add(ReputationRewardsService);

			GameGoalsService = new GameGoalsService();
			allServices.Add(GameGoalsService);

			SeasonEffectsService = new SeasonEffectsService();
			allServices.Add(SeasonEffectsService);

			ProductionService = new ProductionService();
			allServices.Add(ProductionService);

			RecipesService = new RecipesService();
			allServices.Add(RecipesService);

			WorkplacesService = new WorkplacesService();
			allServices.Add(WorkplacesService);

			PoolService = new PoolService();
			allServices.Add(PoolService);

			NewcomersService = new NewcomersService();
			allServices.Add(NewcomersService);

			OreService = new OreService();
			allServices.Add(OreService);

			NeedsService = new NeedsService();
			allServices.Add(NeedsService);

			TrendsService = new TrendsService();
			allServices.Add(TrendsService);

			TimeScaleService = new TimeScaleService();
			allServices.Add(TimeScaleService);

			HostilityService = new HostilityService();
			allServices.Add(HostilityService);

			FitnessService = new FitnessService();
			allServices.Add(FitnessService);

			DecorationsService = new DecorationsService();
			allServices.Add(DecorationsService);

			InstitutionsService = new InstitutionsService();
			allServices.Add(InstitutionsService);

			RacesService = new RacesService();
			allServices.Add(RacesService);

			WorkshopsService = new WorkshopsService();
			allServices.Add(WorkshopsService);

			CornerstonesService = new CornerstonesService();
			allServices.Add(CornerstonesService);

			AltarService = new AltarService();
			allServices.Add(AltarService);

			HousingService = new HousingService();
			allServices.Add(HousingService);

			BlightService = new BlightService();
			allServices.Add(BlightService);

			CartsService = new CartsService();
			allServices.Add(CartsService);

			RelicsService = new RelicsService();
			allServices.Add(RelicsService);

			ConditionsService = new ConditionsService();
			allServices.Add(ConditionsService);

			RainpunkService = new RainpunkService();
			allServices.Add(RainpunkService);

			TwitchChatGameService = new TwitchChatGameService();
			allServices.Add(TwitchChatGameService);

			HearthService = new HearthService();
			allServices.Add(HearthService);

			GameSealService = new GameSealService();
			allServices.Add(GameSealService);

			PaymentsService = new PaymentsService();
			allServices.Add(PaymentsService);

			BackgroundEffectsService = new BackgroundEffectsService();
			allServices.Add(BackgroundEffectsService);

			// StoragePrefsService is created last, so it is the last service in the list and the
			// last to receive OnDestroy.
			StoragePrefsService = new StoragePrefsService();
			allServices.Add(StoragePrefsService);
		}

		/// <summary>
		/// A caller awaiting this sees Loaded as true once the await resumes normally.
		/// </summary>
		public async UniTask Load()
		{
			// LoadingCompleted is reached only after this await resumes, so if loading throws,
			// Loaded stays false and queued callbacks never run.
			await new ServicesLoader(allServices).Load();
			LoadingCompleted();
		}

		/// <summary>
		/// Does nothing beyond setting Loaded if no callback has been added.
		/// </summary>
		public void LoadingCompleted()
		{
			Log.Info("[Loading] Game Services loading completed!");
			// Loaded is set before the callbacks fire, so a callback that calls AddLoadingCallback
			// gets its new callback run immediately; queuing it instead would miss it, because the
			// running invocation list is fixed when Invoke starts.
			Loaded = true;
			// With nothing queued the delegate is null and nothing is called. Callbacks run
			// synchronously in the order they were added, and an exception in one stops the rest.
			loadingCallback?.Invoke();
		}

		public void AddLoadingCallback(Action callback)
		{
			// After loading, the callback runs synchronously inside this call and is not stored,
			// so a later LoadingCompleted will not repeat it.
			if (Loaded)
			{
				// A null callback throws here, whereas before loading += null leaves the delegate
				// unchanged.
				callback();
				return;
			}
			// Nothing here removes duplicates: adding the same callback twice makes it run twice
			// at LoadingCompleted.
			loadingCallback += callback;
		}

		public void Destroy()
		{
			// Calls OnDestroy on each service in creation order and leaves the list, Loaded and
			// the queued callbacks as they are; an exception from one service stops the loop
			// before later services.
			allServices.ForEach(s => s.OnDestroy());
		}
	}
}
