/*
 * Base behaviour for scene components of a running game: it exposes each game service as a static
 * shortcut and schedules update callbacks that start once loading finishes. Each shortcut is
 * re-read on every access through the GameController singleton and its GameServices, so it follows
 * whichever controller is current and works only while one exists. The update helpers first run
 * the callback once through the loading callbacks, then subscribe to a frame or timer stream
 * filtered by the component's state and by IsGameActive. AddTo ties each subscription to the
 * component, so it ends when the component is destroyed.
 */
using Rendania.Buildings;
using Rendania.Controller;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Services;
using System;
using Rendania.Services.Twitch;
using Rendania.View.HUD;
using Rendania.WorldMap;
using QFSW.QC;
using UniRx;
using UnityEngine;

namespace Rendania {
    public class GameMB : MB {
        protected static IGameController GameController => Rendania.Controller.GameController.Instance;
        protected static IGameServices GameServices => GameController.GameServices;
        /// <summary>
        /// Read through the biome service's CurrentBiome on every access, so it follows the service
        /// when the biome changes.
        /// </summary>
        protected static BiomeModel Biome => BiomService.CurrentBiome;
        protected static GamePrefabs GamePrefabs => GameController.GamePrefabs;
        protected static IMapService MapService => GameServices.MapService;
        protected static IVillagersService VillagersService => GameServices.VillagersService;
        protected static IItemsPoolService ItemsPoolService => GameServices.ItemsPoolService;
        protected static IBuildingsService BuildingsService => GameServices.BuildingsService;
        protected static IBuildingsFinderService BuildingsFinderService => GameServices.BuildingsFinderService;
        protected static IRoadsService RoadsService => GameServices.RoadsService;
        protected static IGameInputService GameInputService => GameServices.GameInputService;
        protected static IStorageService StorageService => GameServices.StorageService;
        protected static INewsService NewsService => GameServices.NewsService;
        protected static IGoodsService GoodsService => GameServices.GoodsService;
        protected static IStateService StateService => GameServices.StateService;
        protected static IStatsService StatsService => GameServices.StatsService;
        protected static IModeService ModeService => GameServices.ModeService;
        protected static IEffectsService EffectsService => GameServices.EffectsService;
        protected static IGameTimeService GameTimeService => GameServices.GameTimeService;
        protected static ICalendarService CalendarService => GameServices.CalendarService;
        protected static IResolveService ResolveService => GameServices.ResolveService;
        protected static IOrdersService OrdersService => GameServices.OrdersService;
        protected static IResourcesService ResourcesService => GameServices.ResourcesService;
        protected static IDepositsService DepositsService => GameServices.DepositsService;
        protected static ISpringsService SpringsService => GameServices.SpringsService;
        protected static IGladesService GladesService => GameServices.GladesService;
        protected static IConstructionService ConstructionService => GameServices.ConstructionService;
        protected static IHUDService HUDService => GameServices.HUDService;
        protected static ITradeService TradeService => GameServices.TradeService;
        protected static IGameBlackboardService GameBlackboardService => GameServices.GameBlackboardService;
        protected static IMonitorsService MonitorsService => GameServices.MonitorsService;
        protected static IGameContentService GameContentService => GameServices.GameContentService;
        protected static IFitnessService FitnessService => GameServices.FitnessService;
        protected static IReputationService ReputationService => GameServices.ReputationService;
        /// <summary>
        /// BiomService and BiomeService both return GameServices.BiomeService; Biome reads through
        /// this first one.
        /// </summary>
        protected static IBiomeService BiomService => GameServices.BiomeService;
        protected static ITradeRoutesService TradeRoutesService => GameServices.TradeRoutesService;
        protected static IReputationRewardsService ReputationRewardsService => GameServices.ReputationRewardsService;
        protected static IMapGenerationService MapGenerationService => GameServices.MapGenerationService;
        protected static IGameGoalsService GameGoalsService => GameServices.GameGoalsService;
        protected static ISeasonEffectsService SeasonEffectsService => GameServices.SeasonEffectsService;
        protected static IProductionService ProductionService => GameServices.ProductionService;
        protected static IRecipesService RecipesService => GameServices.RecipesService;
        protected static IWorkplacesService WorkplacesService => GameServices.WorkplacesService;
        protected static IPoolService PoolService => GameServices.PoolService;
        protected static INewcomersService NewcomersService => GameServices.NewcomersService;
        protected static IBiomeService BiomeService => GameServices.BiomeService;
        protected static IStorageLimitsService StorageLimitsService => GameServices.StorageLimitsService;
        protected static IOreService OreService => GameServices.OreService;
        protected static INeedsService NeedsService => GameServices.NeedsService;
        protected static ITrendsService TrendsService => GameServices.TrendsService;
        protected static ITimeScaleService TimeScaleService => GameServices.TimeScaleService;
        protected static IHostilityService HostilityService => GameServices.HostilityService;
        protected static IDecorationsService DecorationsService => GameServices.DecorationsService;
        protected static IInstitutionsService InstitutionsService => GameServices.InstitutionsService;
        protected static IGameAnalyticsService GameAnalyticsService => GameServices.GameAnalyticsService;
        protected static IRacesService RacesService => GameServices.RacesService;
        protected static IWorkshopsService WorkshopsService => GameServices.WorkshopsService;
        protected static ICornerstonesService CornerstonesService => GameServices.CornerstonesService;
        protected static IAltarService AltarService => GameServices.AltarService;
        protected static IHousingService HousingService => GameServices.HousingService;
        protected static IBlightService BlightService => GameServices.BlightService;
        protected static ICartsService CartsService => GameServices.CartsService;
        protected static IRelicsService RelicsService => GameServices.RelicsService;
        protected static IConditionsService ConditionsService => GameServices.ConditionsService;        
        protected static IRainpunkService RainpunkService => GameServices.RainpunkService;
        protected static ITwitchChatGameService TwitchChatGameService => GameServices.TwitchChatGameService;
        protected static IHearthService HearthService => GameServices.HearthService;
        protected static IPerksService PerksService => GameServices.PerksService;
        protected static IGameSealService GameSealService => GameServices.GameSealService;
        protected static IPaymentsService PaymentsService => GameServices.PaymentsService;
        protected static IBackgroundEffectsService BackgroundEffectsService => GameServices.BackgroundEffectsService;
        protected static IStoragePrefsService StoragePrefsService => GameServices.StoragePrefsService;
        /// <summary>
        /// Comes from the controller class rather than the instance; every update helper checks it
        /// on each tick, so ticks are dropped while it is false.
        /// </summary>
        protected static bool IsGameActive => Rendania.Controller.GameController.IsGameActive;
        protected static float GameTime => GameTimeService.Time;

        /// <summary>
        /// Seconds between slow updates; subclasses override it. SetUpSlowUpdate reads it when the
        /// timer is built, both for the interval and for the desync range, so a later change does
        /// not retime a running timer.
        /// </summary>
        protected virtual float SlowUpdateInterval => 1.0f;
        
        public void CallWhenGameReady(Action callback) {
            // The common entry point of the helpers below: the callback is handed to the game
            // services' loading callbacks instead of running now.
            GameServices.AddLoadingCallback(callback);
        }

        public void SetUpUpdate(Action updateMethod, bool onlyActive = true) {
            // Runs the method once when the game is ready, registered before the per-frame
            // subscription, so the first call does not wait for a frame.
            CallWhenGameReady(updateMethod);
            CallWhenGameReady(() => {
                // A frame passes only while the component is not destroyed and the game is active;
                // with onlyActive true it must also be active and enabled, while with onlyActive
                // false a disabled component keeps updating.
                RXService.EveryUpdate()
                    .Where(_ => !Destroyed && (isActiveAndEnabled || !onlyActive) && IsGameActive)
                    .Subscribe(_ => updateMethod())
                    .AddTo(this);
            });
        }

        public void SetUpDebugUpdate(Action updateMethod) {
            // IsDebugMode is checked once, at setup, so the update is either registered for the
            // component's lifetime or not at all.
            if (IsDebugMode) {
                SetUpUpdate(updateMethod);
            }
        }

        /// <summary>
        /// Like SetUpUpdate, but on a timer. It always skips ticks while the object is disabled,
        /// and ignoreTimeScale lets ticks continue when the game is paused or sped up. With
        /// slightDesync the timer starts after a random part of the interval, so objects set up
        /// together don't all tick on the same frame.
        /// </summary>
        public void SetUpSlowUpdate(Action updateMethod, bool ignoreTimeScale = false, bool slightDesync = false) {
            // This first call does not wait for the timer, so the component gets its state on load
            // rather than one interval later.
            CallWhenGameReady(updateMethod);
            CallWhenGameReady(() => {
                var interval = RXService.Interval(SlowUpdateInterval, ignoreTimeScale);
                // With slightDesync, a one-shot timer with a random delay between 0 and
                // SlowUpdateInterval is chained before the interval stream through SelectMany; for
                // an interval of 1 s and a drawn delay of 0.3 s, this component's ticks are offset
                // by 0.3 s from an undelayed one.
                var ticks = !slightDesync ? interval
                    : RXService.Timer(UnityEngine.Random.Range(0f, SlowUpdateInterval), ignoreTimeScale).SelectMany(_ => interval);
                ticks
                    .Where(_ => !Destroyed && isActiveAndEnabled && IsGameActive)
                    .Subscribe(_ => updateMethod())
                    .AddTo(this);
            });
        }
        
        public void CallWhenFirstSessionStarts(Action callback) {
            // Only starts flagged as new games pass the filter, so loading a save does not trigger
            // the callback; it runs each time such a start is reported.
            GameController.OnGameStarted
                .Where(isNewGame => isNewGame)
                .Subscribe(_ => callback());
        }
        
        /// <summary>
        /// In debug mode both must hold: the biome has a tutorial and the saved conditions mark the
        /// game as a tutorial, so the state can switch it off. Outside debug mode the biome alone
        /// decides.
        /// </summary>
        protected virtual bool IsAnyTutorial() {
            if (IsDebugMode) {
                return TutorialService.IsAnyTutorial(Biome) && StateService.Conditions.isTutorial;
            }

            return TutorialService.IsAnyTutorial(Biome);
        }
    }

    /// <summary>
    /// A GameMB with one serialized multi-line string, edited as a text area in the inspector.
    /// </summary>
    public class LogableMB : GameMB {
        [SerializeField, TextArea] private string logDisplay;
    }
}
