/*
 * Gives every derived class static shortcuts to the controllers, settings and the app, meta, world
 * and game service groups, plus text lookup and formatting helpers. Each shortcut is an
 * expression-bodied property that walks from a controller singleton again on every read and caches
 * nothing, so a service is reachable only while its controller and service group exist. App
 * shortcuts go through MainController.Instance.AppServices, and meta, world and game ones go
 * through their own controller instances. The formatting helpers share one rule: a FormatException
 * is logged as a warning and the unformatted key or format string is returned.
 */
using Rendania.Controller;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.Sound;
using Rendania.Services.Narration;
using Rendania.Services.Twitch;
using Rendania.Services.World;
using Rendania.Sound;
using Rendania.WorldMap;
using Rendania.WorldNavigation;
using QFSW.QC;
using System;
using UnityEngine;

namespace Rendania.Services {
	public abstract class Serviceable {
		/// <summary>
		/// Root of the app-level chain; Services and the other Controller-based shortcuts below
		/// read through it.
		/// </summary>
		protected static IController Controller => MainController.Instance;
		/// <summary>
		/// All app shortcuts below resolve through this, that is
		/// MainController.Instance.AppServices, each time they are read.
		/// </summary>
		protected static IServices Services => Controller.AppServices;

		/// <summary>
		/// Read through GetSettings on each access, so it follows whatever Settings the controller
		/// holds at that moment.
		/// </summary>
		protected static Settings Settings => GetSettings();
		protected static Prefabs Prefabs => Controller.Prefabs;
		protected static ISoundsManager SoundsManager => Controller.SoundsManager;
		protected static SoundReferences Sounds => Controller.Sounds;

		/// <summary>
		/// Depends on the app InputService being available, since it reads that service's Config on
		/// every access.
		/// </summary>
		protected static InputConfig.DefaultActions InputConfig => InputService.Config.Default;
		protected static BuildData Build => Controller.Build;
		/// <summary>
		/// Two hops: the app platform service, then its handheld check, evaluated again on each
		/// read.
		/// </summary>
		protected static bool IsHandheld => PlatformService.IsHandheldDevice();
		/// <summary>
		/// Goes through the meta IronmanService, so it needs the meta controller and its services,
		/// not just the app ones.
		/// </summary>
		protected static bool IsIronman => IronmanService.IsIronmanMode;

		//META
		protected static IMetaController MetaController => Rendania.Controller.MetaController.Instance;
		/// <summary>
		/// The meta, world and game groups each hang off their own controller singleton rather than
		/// off MainController.
		/// </summary>
		protected static IMetaServices MetaServices => MetaController.MetaServices;

		//WORLD
		protected static IWorldController WorldController => Rendania.Controller.WorldController.Instance;
		protected static IWorldServices WorldServices => WorldController.WorldServices;
		/// <summary>
		/// Biome comes from the game BiomeService, so it resolves through the game controller even
		/// though it is listed with the world shortcuts.
		/// </summary>
		protected static BiomeModel Biome => BiomeService.CurrentBiome;

		//GAME
		protected static IGameController GameController => Rendania.Controller.GameController.Instance;
		/// <summary>
		/// Game service shortcuts are usable only while a game controller with its services exists;
		/// GameTime below is the one guarded shortcut.
		/// </summary>
		protected static IGameServices GameServices => GameController.GameServices;

		//APP
		protected static IRXService RXService => Services.RXService;
		protected static ITimeService TimeService => Services.TimeService;
		protected static IPopupsService PopupsService => Services.PopupsService;
		protected static IPrefabsService PrefabsService => Services.PrefabsService;
		protected static IPrefsService PrefsService => Services.PrefsService;
		protected static IClientPrefsService ClientPrefsService => Services.ClientPrefsService;
		protected static IRichTextService RichTextService => Services.RichTextService;
		protected static IBackableService BackableService => Services.BackableService;
		protected static ITextsService TextsService => Services.TextsService;
		protected static IInputService InputService => Services.InputService;
		protected static IBlackboardService BlackboardService => Services.BlackboardService;
		protected static IImageService ImageService => Services.ImageService;
		protected static ITooltipsService TooltipsService => Services.TooltipsService;
		protected static IProfilesService ProfilesService => Services.ProfilesService;
		protected static ISavesIOService SavesIOService => Services.SavesIOService;
		protected static IPlatformService PlatformService => Services.PlatformService;
		protected static ITwitchService TwitchService => Services.TwitchService;
		protected static ITwitchPrefsService TwitchPrefsService => Services.TwitchPrefsService;
		protected static ITwitchChattersService TwitchChattersService => Services.TwitchChattersService;
		protected static ITwitchChatService TwitchChatService => Services.TwitchChatService;
		protected static ITwitchPollService TwitchPollService => Services.TwitchPollService;
		protected static IUIService UIService => Services.UIService;


		//META
		protected static IMetaStateService MetaStateService => MetaServices.MetaStateService;
		protected static IMetaPerksService MetaPerksService => MetaServices.MetaPerksService;
		protected static IAnalyticsService AnalyticsService => MetaServices.AnalyticsService;
		protected static IGameSaveService GameSaveService => MetaServices.GameSaveService;
		protected static IMetaConditionsService MetaConditionsService => MetaServices.MetaConditionsService;
		protected static IMetaEconomyService MetaEconomyService => MetaServices.MetaEconomyService;
		protected static ITutorialService TutorialService => MetaServices.TutorialService;
		protected static IWorldStateService WorldStateService => MetaServices.WorldStateService;
		protected static IGoalsService GoalsService => MetaServices.GoalsService;
		protected static IIdentityService IdentityService => MetaServices.IdentityService;
		protected static IDailyService DailyService => MetaServices.DailyService;
		protected static ISavesSupportService SavesSupportService => MetaServices.SavesSupportService;
		protected static IStaticRecipesService StaticRecipesService => MetaServices.StaticRecipesService;
		protected static IIronmanService IronmanService => MetaServices.IronmanService;

		//WORLD
		protected static IWorldMapService WorldMapService => WorldServices.WorldMapService;
		protected static IWorldBlackboardService WorldBlackboardService => WorldServices.WorldBlackboardService;
		protected static IWorldCalendarService WorldCalendarService => WorldServices.WorldCalendarService;
		protected static IWorldTimeService WorldTimeService => WorldServices.WorldTimeService;
		protected static IWorldPathfindingService WorldPathfindingService => WorldServices.WorldPathfindingService;
		protected static IWorldAnalyticsService WorldAnalyticsService => WorldServices.WorldAnalyticsService;
		protected static IWorldSealsService WorldSealsService => WorldServices.WorldSealsService;
		protected static ICycleEffectsService CycleEffectsService => WorldServices.CycleEffectsService;
		protected static INarrationBlackboardService NarrationBlackboardService => WorldServices.NarrationBlackboardService;

		//GAME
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
		protected static IGameTimeService GameTimeService => GameServices.GameTimeService;
		protected static ICalendarService CalendarService => GameServices.CalendarService;
		protected static IResolveService ResolveService => GameServices.ResolveService;
		protected static IMapGenerationService MapGenerationService => GameServices.MapGenerationService;
		protected static IOrdersService OrdersService => GameServices.OrdersService;
		protected static IEffectsService EffectsService => GameServices.EffectsService;
		protected static IResourcesService ResourcesService => GameServices.ResourcesService;
		protected static IDepositsService DepositsService => GameServices.DepositsService;
		protected static ISpringsService SpringsService => GameServices.SpringsService;
		protected static IGladesService GladesService => GameServices.GladesService;
		protected static IModeService ModeService => GameServices.ModeService;
		protected static IConstructionService ConstructionService => GameServices.ConstructionService;
		protected static IPerksService PerksService => GameServices.PerksService;
		protected static IProgressScoreService ProgressScoreService => GameServices.ProgressScoreService;
		protected static ITradeService TradeService => GameServices.TradeService;
		protected static IGameBlackboardService GameBlackboardService => GameServices.GameBlackboardService;
		protected static IGameContentService GameContentService => GameServices.GameContentService;
		protected static IReputationService ReputationService => GameServices.ReputationService;
		protected static IStorageLimitsService StorageLimitsService => GameServices.StorageLimitsService;
		protected static IProductionService ProductionService => GameServices.ProductionService;
		protected static IRecipesService RecipesService => GameServices.RecipesService;
		protected static IWorkplacesService WorkplacesService => GameServices.WorkplacesService;
		protected static IReputationRewardsService ReputationRewardsService => GameServices.ReputationRewardsService;
		protected static IGameAnalyticsService GameAnalyticsService => GameServices.GameAnalyticsService;
		protected static ITimeScaleService TimeScaleService => GameServices.TimeScaleService;
		protected static IBiomeService BiomeService => GameServices.BiomeService;
		protected static INewcomersService NewcomersService => GameServices.NewcomersService;
		protected static IHostilityService HostilityService => GameServices.HostilityService;
		protected static INeedsService NeedsService => GameServices.NeedsService;
		protected static IFitnessService FitnessService => GameServices.FitnessService;
		protected static ISeasonEffectsService SeasonEffectsService => GameServices.SeasonEffectsService;
		protected static IRacesService RacesService => GameServices.RacesService;
		protected static IWorkshopsService WorkshopsService => GameServices.WorkshopsService;
		protected static ICornerstonesService CornerstonesService => GameServices.CornerstonesService;
		protected static IAltarService AltarService => GameServices.AltarService;
		protected static ITradeRoutesService TradeRoutesService => GameServices.TradeRoutesService;
		protected static IBlightService BlightService => GameServices.BlightService;
		protected static ICartsService CartsService => GameServices.CartsService;
		protected static IConditionsService ConditionsService => GameServices.ConditionsService;
		protected static IRainpunkService RainpunkService => GameServices.RainpunkService;
		protected static ITwitchChatGameService TwitchChatGameService => GameServices.TwitchChatGameService;
		protected static IHearthService HearthService => GameServices.HearthService;
		protected static IGameSealService GameSealService => GameServices.GameSealService;
		protected static IPaymentsService PaymentsService => GameServices.PaymentsService;
		protected static IHousingService HousingService => GameServices.HousingService;
		protected static IBackgroundEffectsService BackgroundEffectsService => GameServices.BackgroundEffectsService;
		protected static IStoragePrefsService StoragePrefsService => GameServices.StoragePrefsService;
		protected static IOreService OreService => GameServices.OreService;

		/// <summary>
		/// Returns 0 when no game is active and does not touch GameTimeService in that case, so it
		/// can be read outside a game.
		/// </summary>
		protected static float GameTime => IsGameActive
			? GameTimeService.Time
			: 0;

		/// <summary>
		/// Static flag read from the GameController type, so it needs no controller instance,
		/// unlike WasLoaded and WasNotLoaded below.
		/// </summary>
		protected static bool IsGameActive => Rendania.Controller.GameController.IsGameActive;
		/// <summary>
		/// Both read WasLoaded on the current game controller instance, so they need one to exist.
		/// </summary>
		protected static bool WasNotLoaded => !GameController.WasLoaded;
		protected static bool WasLoaded => GameController.WasLoaded;
		/// <summary>
		/// True only for builds whose data sets InternalDebug; read through the controller's Build
		/// each time.
		/// </summary>
		protected static bool IsDebugMode => Controller.Build.InternalDebug;

		/// <summary>
		/// Instance helper that clones the prefab with Unity's Instantiate and returns the clone
		/// typed as T, with no parent or position given.
		/// </summary>
		protected T Instantiate<T>(T prefab) where T : UnityEngine.Object => UnityEngine.Object.Instantiate(prefab);

		/// <summary>
		/// Looks the key up, then formats it with any number of args. string.Format ignores extra
		/// args but throws on too few: a text of "{0} of {1}" with one arg fails, and the key
		/// itself is returned, not the looked-up text.
		/// </summary>
		public string GetText(string key, params object[] args) {
			try {
				return string.Format(GetText(key), args);
			} catch (FormatException) {
				// The warning carries the key and the arg count so the mismatched text can be
				// found, and the caller gets a string back instead of an exception.
				Log.Warning($"Can't format {key} and it's {args.Length} args");
				return key;
			}
		}

		/// <summary>
		/// Formats a caller-supplied string without any lookup; on a FormatException the format
		/// string itself is returned.
		/// </summary>
		public string TryFormat(string format, object arg0, object arg1, object arg2) {
			try {
				return string.Format(format, arg0, arg1, arg2);
			} catch (FormatException) {
				Log.Warning($"Can't format {format} and it's 3 args");
				return format;
			}
		}

		/// <summary>
		/// Two-argument variant with the same raw-format fallback; a format like "{0}-{1}" with
		/// args 3 and 4 gives "3-4".
		/// </summary>
		public string TryFormat(string format, object arg0, object arg1) {
			try {
				return string.Format(format, arg0, arg1);
			} catch (FormatException) {
				Log.Warning($"Can't format {format} and it's 2 args");
				return format;
			}
		}

		/// <summary>
		/// One-argument case: "{1}" with only arg0 throws, and "{1}" is returned unchanged.
		/// </summary>
		public string TryFormat(string format, object arg0) {
			try {
				return string.Format(format, arg0);
			} catch (FormatException) {
				Log.Warning($"Can't format {format} and it's 1 args");
				return format;
			}
		}

		/// <summary>
		/// By C# overload resolution, calls with one to three args bind to these fixed-arity
		/// overloads rather than the params one, so no array is built; otherwise they behave the
		/// same.
		/// </summary>
		public string GetText(string key, object arg0, object arg1, object arg2) {
			try {
				return string.Format(GetText(key), arg0, arg1, arg2);
			} catch (System.FormatException) {
				Log.Warning($"Can't format {key} and it's 3 args");
				return key;
			}
		}

		/// <summary>
		/// Two-argument lookup; a text that needs {2} makes it fall back to the key.
		/// </summary>
		public string GetText(string key, object arg0, object arg1) {
			try {
				return string.Format(GetText(key), arg0, arg1);
			} catch (FormatException) {
				Log.Warning($"Can't format {key} and it's 2 args");
				return key;
			}
		}

		public string GetText(string key, object arg0) {
			try {
				return string.Format(GetText(key), arg0);
			} catch (FormatException) {
				Log.Warning($"Can't format {key} and it's 1 args");
				return key;
			}
		}

		/// <summary>
		/// Every keyed lookup ends here in TextsGatekeeper; the formatting overloads call this
		/// first and then format its result.
		/// </summary>
		public string GetText(string key) => TextsGatekeeper.GetText(key);

		/// <summary>
		/// Same fallback as GetText, but the text comes from GetTextByFlag with useDefault passed
		/// through unchanged; on failure the key is returned.
		/// </summary>
		public string GetTextByFlag(string key, bool useDefault, object arg0, object arg1, object arg2) {
			try {
				return string.Format(GetTextByFlag(key, useDefault), arg0, arg1, arg2);
			} catch (FormatException) {
				Log.Warning($"Can't format {key} and it's 3 args");
				return key;
			}
		}

		public string GetTextByFlag(string key, bool useDefault, object arg0, object arg1) {
			try {
				return string.Format(GetTextByFlag(key, useDefault), arg0, arg1);
			} catch (FormatException) {
				Log.Warning($"Can't format {key} and it's 2 args");
				return key;
			}
		}

		/// <summary>
		/// As in every overload here, only FormatException is caught; other exceptions from the
		/// lookup or the formatting reach the caller.
		/// </summary>
		public string GetTextByFlag(string key, bool useDefault, object arg0) {
			try {
				return string.Format(GetTextByFlag(key, useDefault), arg0);
			} catch (FormatException) {
				Log.Warning($"Can't format {key} and it's 1 args");
				return key;
			}
		}

		/// <summary>
		/// Lookup behind the GetTextByFlag overloads; TextsGatekeeper decides what useDefault
		/// selects.
		/// </summary>
		public string GetTextByFlag(string key, bool useDefault) => TextsGatekeeper.GetTextByFlag(key, useDefault);

		/// <summary>
		/// The Settings property delegates here, reading the controller's Settings at each call.
		/// </summary>
		private static Settings GetSettings() => Controller.Settings;
	}
}
