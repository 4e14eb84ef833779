/*
 * Serves as the base class for serialized ScriptableObject assets and gives them shared helpers.
 * Text lookup goes through TextsGatekeeper, and the formatting overloads fall back to the raw key
 * or format string when string.Format rejects the arguments. The many static properties hand out
 * services by walking controller singletons on every read: app services come from MainController,
 * meta from MetaController, world from WorldController and game from GameController. Nothing is
 * cached, so a service is only reachable while its controller instance exists. Percentage and sign
 * helpers switch to local formatting when no MainController is present.
 */
using System;
using UnityEngine;
using Rendania.Controller;
using Rendania.Services;
using Rendania.Services.World;
using Sirenix.OdinInspector;
using Rendania.Model;
using Rendania.Model.Sound;
using Rendania.Model.Configs;
using Rendania.Sound;
using System.Globalization;
using Rendania.Services.Narration;

namespace Rendania {
  /// <summary>
  /// Every member here is inherited by derived assets, and the static properties are shared by all
  /// of them without holding any state of their own.
  /// </summary>
  public class SO : SerializedScriptableObject {

    public const string TextToDo = "-- TEXT MISSING --";

    protected const int inspectorSpace = 20;

    /// <summary>
    /// This holds the asset name after its first non-empty read, and Name returns it from then on.
    /// </summary>
    private string cachedName;

    /// <summary>
    /// The value is read from base.name only while the cache is null or empty. Once a name is
    /// stored it is kept, so a later rename of the asset is not seen through this property.
    /// </summary>
    public string Name {
      get {
        if (string.IsNullOrEmpty(cachedName)) {
          cachedName = base.name;
        }
        return cachedName;
      }
    }

    /// <summary>
    /// The key is resolved to its text first, and that text is then used as the format string. If
    /// string.Format throws a FormatException, for example when the text "{0} of {1}" gets one
    /// argument, a warning is logged and the key itself is returned rather than the looked-up text.
    /// Only FormatException is caught here.
    /// </summary>
    public string GetText(string key, params object[] args) {
      try {
        return string.Format(GetText(key), args);
      } catch (FormatException) {
        Log.Warning($"Can't format {key} and it's {args.Length} args");
        return key;
      }
    }

    /// <summary>
    /// This fixed-arity overload and the two after it follow the same lookup-then-format steps as
    /// the params version. With these overloads, calls with one to three arguments do not need a
    /// params array.
    /// </summary>
    public string GetText(string key, object arg0, object arg1, object arg2) {
      try {
        return string.Format(GetText(key), arg0, arg1, arg2);
      } catch (FormatException) {
        Log.Warning($"Can't format {key} and it's 3 args");
        return key;
      }
    }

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
    /// Every keyed overload above goes through this lookup, so all text resolution comes from
    /// TextsGatekeeper.
    /// </summary>
    public string GetText(string key) {
      return TextsGatekeeper.GetText(key);
    }

    /// <summary>
    /// These format the given string directly, with no key lookup. On a FormatException the
    /// unformatted string is returned, so callers always get some text back.
    /// </summary>
    public string TryFormat(string format, object arg0, object arg1, object arg2) {
      try {
        return string.Format(format, arg0, arg1, arg2);
      } catch (FormatException) {
        Log.Warning($"Can't format {format} and it's 3 args");
        return format;
      }
    }

    public string TryFormat(string format, object arg0, object arg1) {
      try {
        return string.Format(format, arg0, arg1);
      } catch (FormatException) {
        Log.Warning($"Can't format {format} and it's 2 args");
        return format;
      }
    }

    public string TryFormat(string format, object arg0) {
      try {
        return string.Format(format, arg0);
      } catch (FormatException) {
        Log.Warning($"Can't format {format} and it's 1 args");
        return format;
      }
    }

    /// <summary>
    /// A string[] converts to object[], so each element fills its own placeholder. For example,
    /// "{0}-{1}" with ["a","b"] gives "a-b".
    /// </summary>
    public string TryFormat(string format, string[] args) {
      try {
        return string.Format(format, args);
      } catch (FormatException) {
        Log.Warning($"Can't format {format} and it's 1 args");
        return format;
      }
    }

    public void Rename(string newName) {
    }

    protected void MoveTo(string newPath) {
    }

    public SO DuplicateAsset() {
      return null;
    }

    protected void DeleteSO() {
    }

    public void SetAsDirty() {
    }

    protected string GetAssetPath() {
      return "";
    }

    /// <summary>
    /// This is the root of the app-service chain: Services reads AppServices from this instance,
    /// and every property built on Services reaches MainController.Instance on each access.
    /// </summary>
    protected static IController Controller {
      get {
        return MainController.Instance;
      }
    }

    protected static IServices Services {
      get {
        return Controller.AppServices;
      }
    }

    /// <summary>
    /// The meta-service properties below resolve through this instance via MetaServices.
    /// </summary>
    protected static IMetaController MetaController {
      get {
        return Rendania.Controller.MetaController.Instance;
      }
    }

    protected static IMetaServices MetaServices {
      get {
        return MetaController.MetaServices;
      }
    }

    /// <summary>
    /// The world-service properties below resolve through this instance via WorldServices.
    /// </summary>
    protected static IWorldController WorldController {
      get {
        return Rendania.Controller.WorldController.Instance;
      }
    }

    protected static IWorldServices WorldServices {
      get {
        return WorldController.WorldServices;
      }
    }

    /// <summary>
    /// The game-service properties below resolve through this instance via GameServices.
    /// </summary>
    protected static IGameController GameController {
      get {
        return Rendania.Controller.GameController.Instance;
      }
    }

    protected static IGameServices GameServices {
      get {
        return GameController.GameServices;
      }
    }

    protected static Rendania.Model.Settings Settings {
      get {
        return Controller.Settings;
      }
    }

    protected static Rendania.Model.Prefabs Prefabs {
      get {
        return Controller.Prefabs;
      }
    }

    protected static ISoundsManager SoundsManager {
      get {
        return Controller.SoundsManager;
      }
    }

    protected static SoundReferences Sounds {
      get {
        return Controller.Sounds;
      }
    }

    /// <summary>
    /// This takes two hops: InputService comes from Services, and its Config.Default is returned.
    /// </summary>
    protected static InputConfig.DefaultActions InputConfig {
      get {
        return InputService.Config.Default;
      }
    }

    protected static BuildData Build => Controller.Build;

    /// <summary>
    /// This is read from the build data on every call, so it reflects whatever Controller.Build
    /// holds at that moment.
    /// </summary>
    protected static bool IsDebugMode => Controller.Build.InternalDebug;

    protected static IRXService RXService => Services.RXService;

    protected static ITimeService TimeService => Services.TimeService;

    protected static IPlatformService PlatformService => Services.PlatformService;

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

    protected static ICycleEffectsService CycleEffectsService => WorldServices.CycleEffectsService;

    protected static ICyclePerksService CyclePerksService => WorldServices.CyclePerksService;

    protected static IWorldCalendarService WorldCalendarService => WorldServices.WorldCalendarService;


    protected static IWorldBlackboardService WorldBlackboardService => WorldServices.WorldBlackboardService;

    protected static INarrationBlackboardService NarrationBlackboardService => WorldServices.NarrationBlackboardService;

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

    protected static IStatsService StatsService => GameServices.StatsService;

    protected static IEffectsService EffectsService => GameServices.EffectsService;

    protected static IResolveService ResolveService => GameServices.ResolveService;

    protected static IOrdersService OrdersService => GameServices.OrdersService;

    protected static IDepositsService DepositsService => GameServices.DepositsService;

    protected static IResourcesService ResourcesService => GameServices.ResourcesService;

    protected static IPerksService PerksService => GameServices.PerksService;

    protected static IStateService StateService => GameServices.StateService;

    protected static IGameTimeService GameTimeService => GameServices.GameTimeService;

    protected static IGameContentService GameContentService => GameServices.GameContentService;

    protected static IReputationService ReputationService => GameServices.ReputationService;

    protected static IGameBlackboardService GameBlackboardService => GameServices.GameBlackboardService;

    protected static IConstructionService ConstructionService => GameServices.ConstructionService;

    protected static IBiomeService BiomeService => GameServices.BiomeService;

    protected static IWorkplacesService WorkplacesService => GameServices.WorkplacesService;

    protected static IRecipesService RecipesService => GameServices.RecipesService;

    protected static IGladesService GladesService => GameServices.GladesService;

    protected static INeedsService NeedsService => GameServices.NeedsService;

    protected static IHostilityService HostilityService => GameServices.HostilityService;

    protected static IFitnessService FitnessService => GameServices.FitnessService;

    protected static IReputationRewardsService ReputationRewardsService => GameServices.ReputationRewardsService;

    protected static IRacesService RacesService => GameServices.RacesService;

    protected static IAltarService AltarService => GameServices.AltarService;

    protected static ICalendarService CalendarService => GameServices.CalendarService;

    protected static ITradeService TradeService => GameServices.TradeService;

    protected static ITradeRoutesService TradeRoutesService => GameServices.TradeRoutesService;

    protected static ICartsService CartsService => GameServices.CartsService;

    protected static ICornerstonesService CornerstonesService => GameServices.CornerstonesService;

    protected static IConditionsService ConditionsService => GameServices.ConditionsService;

    protected static IBlightService BlightService => GameServices.BlightService;

    protected static IOreService OreService => GameServices.OreService;

    protected static IGameSealService GameSealService => GameServices.GameSealService;

    protected static IRelicsService RelicsService => GameServices.RelicsService;

    protected static IPaymentsService PaymentsService => GameServices.PaymentsService;

    protected static IBackgroundEffectsService BackgroundEffectsService => GameServices.BackgroundEffectsService;

    /// <summary>
    /// When no game is active it returns 0 without touching GameTimeService, so it can be read
    /// safely outside a running game.
    /// </summary>
    protected float GameTime {
      get {
        if (!IsGameActive) {
          return 0;
        }
        return GameTimeService.Time;
      }
    }

    /// <summary>
    /// This reads a static flag on the GameController class, not on its instance, so it works even
    /// when GameController.Instance is absent.
    /// </summary>
    protected bool IsGameActive {
      get {
        return Rendania.Controller.GameController.IsGameActive;
      }
    }

    /// <summary>
    /// All four logging helpers pass this asset as the log context.
    /// </summary>
    protected void LogInfo(object obj) {
      Log.Info(obj, this);
    }

    protected void LogWarning(object obj) {
      Log.Warning(obj, this);
    }

    protected void LogError(object obj) {
      Log.Error(obj, this);
    }

    protected void LogException(Exception exc) {
      Log.Exception(exc, this);
    }

    /// <summary>
    /// A null Controller selects the local fallback, which builds the string from the RoundToPerc
    /// value and GetEditorSign. Otherwise the rounded value is passed to TextsService.
    /// </summary>
    public string GetPercentage(float rawFloat, bool showPlus = false, bool showMinus = false) {
      if (Controller == null) {
        return $"{GetEditorSign(rawFloat.RoundToPerc(), showPlus, showMinus)}{rawFloat.RoundToPerc()}%";
      } else {
        return TextsService.GetPercentage(rawFloat.RoundToPerc(), showPlus, showMinus);
      }
    }

    /// <summary>
    /// This works like the float overload without rounding. For example, in the fallback, 12 with
    /// showPlus true gives "+12%", and with showPlus false gives "12%".
    /// </summary>
    public string GetPercentage(int amount, bool showPlus = false, bool showMinus = false) {
      if (Controller == null) {
        return $"{GetEditorSign(amount, showPlus, showMinus)}{amount}%";
      } else {
        return TextsService.GetPercentage(amount, showPlus, showMinus);
      }
    }

    /// <summary>
    /// The sign is returned only when its flag matches the value's sign, and null in every other
    /// case, including zero. Interpolating null adds nothing to the string.
    /// </summary>
    object GetEditorSign(int amount, bool showPlus, bool showMinus) {
      if (amount < 0 && showMinus) {
        return "–";
      } else if (amount > 0 && showPlus) {
        return "+";
      }
      return null;
    }

    /// <summary>
    /// This defaults to true when no MainController is present.
    /// </summary>
    protected bool ShouldUsePeriods() {
      return Controller == null || TextsService.ShouldUsePeriods();
    }

    /// <summary>
    /// The comparison is culture-invariant and ignores case and symbols such as spaces and
    /// punctuation. For example, "Wood Log" and "wood-log" compare equal.
    /// </summary>
    public bool CompereNames(string s1, string s2) {
      return string.Compare(s1, s2, CultureInfo.InvariantCulture, CompareOptions.IgnoreSymbols | CompareOptions.IgnoreCase) == 0;
    }

    /// <summary>
    /// The comparison itself is done by AmountCalculator according to op.
    /// </summary>
    protected bool AmountMatch(int amount, int toCheckAgainst, AmountOperator op) {
      return AmountCalculator.AmountMatch(amount, toCheckAgainst, op);
    }

    public static void RegisterForUndo(UnityEngine.Object objectToUndo, string actionName) {
    }

    [ContextMenu("Force Re-Serialization")]
    void ForceReserialize() {
      SetAsDirty();
    }
  }
}
