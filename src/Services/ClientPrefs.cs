/*
 * Keeps the player's client settings in memory, exposes them as UniRx reactive properties, and
 * writes them back to the prefs store as JSON. On loading, the ClientPrefs object is read from the
 * store, or built fresh on first run, and is then validated. Key bindings are loaded next, the
 * values are copied into the reactive properties, and subscriptions are attached that push video,
 * quality, frame-rate and cursor settings into Unity. Save does the reverse: it copies the
 * property values back into the ClientPrefs object before serializing it. Reset rebuilds defaults
 * in memory and notifies listeners, but nothing is written until Save is called.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Controller;
using Rendania.Model;
using Rendania.Model.Options;
using Rendania.Model.Sound;
using Rendania.Services.UI;
using Rendania.MVC.UI.World;
using Rendania.View;
using Rendania.View.UI;
using Rendania.View.UI.Popups;
using Rendania.WorldMap;
using QFSW.QC;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UniRx;

namespace Rendania.Services {
public class ClientPrefsService : Service, IClientPrefsService {
    /// <summary>
    /// Command-line switch checked by LoadInputConfig; when it is present, stored key binding
    /// overrides are deleted instead of applied.
    /// </summary>
    const string resetKeybindsFlag = "-resetkeybinds";

    /// <summary>
    /// Backing object that is serialized to the prefs store. Most values live in it only between
    /// SetUpProperties and SaveProperties, while the reactive properties below hold the live
    /// values.
    /// </summary>
    ClientPrefs prefs;
    /// <summary>
    /// Returns the stored list itself rather than a copy, so callers who change it are changing
    /// prefs directly, and those changes are written by the next Save. No reactive property carries
    /// this list.
    /// </summary>
    public List<string> FuelAllowedByDefault => prefs.fuelAllowedByDefault;
    /// <summary>
    /// Fires once at the end of Reset, after every reactive property already holds the default
    /// value, so subscribers can re-read settings safely.
    /// </summary>
    public Subject<Unit> OnPrefsReset { get; } = new Subject<Unit>();
    /// <summary>
    /// Each reactive property mirrors one ClientPrefs field of similar name. To add a setting, add
    /// the field, the property, and a line in both SetUpProperties and SaveProperties, or the value
    /// will not load or persist.
    /// </summary>
    public ReactiveProperty<float> MasterVolume { get; } = new ReactiveProperty<float>();
    public ReactiveProperty<float> MusicVolume { get; } = new ReactiveProperty<float>();
    public ReactiveProperty<float> AmbientVolume { get; } = new ReactiveProperty<float>();
    public ReactiveProperty<float> EffectsVolume { get; } = new ReactiveProperty<float>();
    public ReactiveProperty<float> IntroVolume { get; } = new ReactiveProperty<float>();
    public ReactiveProperty<float> CameraMouseSensitivity { get; } = new ReactiveProperty<float>();
    public ReactiveProperty<float> CameraKeyboardSensitivity { get; } = new ReactiveProperty<float>();
    public ReactiveProperty<float> CameraRotationSensitivity { get; } = new ReactiveProperty<float>();
    public ReactiveProperty<bool> CameraRotationInversion { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> CameraZoomInversion { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> CameraEdgeScrolling { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> PerpendicularCamera { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> AllowUnsupportedUISize { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<float> TextsSize { get; } = new ReactiveProperty<float>();
    public ReactiveProperty<float> UISize { get; } = new ReactiveProperty<float>();
    public ReactiveProperty<float> UIScrollSensitivity { get; } = new ReactiveProperty<float>();
    public ReactiveProperty<float> ShadowsFadeDistance { get; } = new ReactiveProperty<float>();
    public ReactiveProperty<bool> ComplexEffects { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> MuteInBackground { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> LightningFlashes { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> ScreenFog { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> MotionBlur { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> WorldMapGrid { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> IngredientsTooltipEnabled { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> RacePanelShownByDefault { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> IdleFarmersIndicatorEnabled { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> ReverseBuildingRotation { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> MovingRecipesEnabled { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<Resolution> Resolution { get; } = new ReactiveProperty<Resolution>();
    public ReactiveProperty<FullScreenMode> ScreenMode { get; } = new ReactiveProperty<FullScreenMode>();
    public ReactiveProperty<GraphicsLevel> GraphicsLevel { get; } = new ReactiveProperty<GraphicsLevel>();
    public ReactiveProperty<bool> TutorialEnabled { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> PanCameraOutsideMainScreen { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> AutoTrackOrders { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> AutoCompleteTimedOrders { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> AutoCollectTradeRoutes { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> AutoLoadLimits { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> SaveStoragesLimits { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> AutoResetRecipesPopup { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<int> DefaultCampMode { get; } = new ReactiveProperty<int>();
    public ReactiveProperty<int> DefaultAutoPayment { get; } = new ReactiveProperty<int>();
    public ReactiveProperty<bool> RawFoodDefaultConsumptionPermit { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> ComplexNeedsDefaultConsumptionPermit { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> AllIngredientsByDefault { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> NoIngredientsByDefault { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> DisableAllRecipesByDefault { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> StopSacrificeAfterStormDefault { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> TextboxAutoFocus { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<int> VSync { get; } = new ReactiveProperty<int>();
    public ReactiveProperty<int> MaxFPS { get; } = new ReactiveProperty<int>();
    public ReactiveProperty<bool> FPSCounter { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<string> Language { get; } = new ReactiveProperty<string>();

    /// <summary>
    /// Alert toggles, copied to and from prefs like the properties above.
    /// </summary>
    public ReactiveProperty<bool> AlertsLowFuel { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> AlertsNoDeposits { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> AlertsNoNaturalResources { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> AlertsNoFarmfields { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> AlertsLowFire { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> AlertsLowFood { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> AlertsStarvation { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> AlertsCompletedOrders { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> AlertsCompletedTimedOrders { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> AlertsNewcomers { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> AlertsSeasonRewards { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> AlertsLowResolve { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> AlertsFireDown { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> AlertsVillagerLoss { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> AlertsBuildingLoss { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> AlertsTraderArrived { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> AlertsTradeRouteCompleted { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> AlertsForceTradeRouteCompleted { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> AlertsUnseenRelics { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> AlertsUnstartedRelics { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> AlertsNoFirekeeper { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> AlertsTimeSpent { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> AlertsBlight { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> AlertsDeadlyHostility { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> AlertsUpcomingPayment { get; } = new ReactiveProperty<bool>();

    /// <summary>
    /// Autopause toggles; every ClientPrefs default for this group is false.
    /// </summary>
    public ReactiveProperty<bool> DrizzleAutopause { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> ClearanceAutopause { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> StormAutopause { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> RegularGladeAutopause { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> DangerousGladeAutopause { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> ForbiddenGladeAutopause { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> TraderArrivalAutopause { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> TraderDepartureAutopause { get; } = new ReactiveProperty<bool>();
    public ReactiveProperty<bool> NewcomersAutopause { get; } = new ReactiveProperty<bool>();
    
    /// <summary>
    /// Mouse button indices for the camera and pick actions, stored as plain ints and passed
    /// through unchanged.
    /// </summary>
    public ReactiveProperty<int> PickMouseButton { get; } = new ReactiveProperty<int>();
    public ReactiveProperty<int> CameraMovementMouseButton { get; } = new ReactiveProperty<int>();
    public ReactiveProperty<int> CameraRotationMouseButton { get; } = new ReactiveProperty<int>();
    public ReactiveProperty<int> CancelMouseButton { get; } = new ReactiveProperty<int>();

    /// <summary>
    /// LoadInputConfig and Reset both touch InputService.Config, so the input service must be ready
    /// before this service loads.
    /// </summary>
    protected override IService[] GetDependencies() { return new IService[] { Serviceable.InputService }; }

    /// <summary>
    /// The order matters. Prefs must exist before they are validated, and must be validated before
    /// they are copied into properties. Properties must hold loaded values before the subscriptions
    /// are attached, so the handlers apply real settings rather than defaults.
    /// </summary>
    protected override UniTask OnLoading() {
        prefs = LoadPrefs();
        ValidatePrefs();
        LoadInputConfig();
        SetUpProperties();
        PrepareForVideoSettings();
        PrepareForOtherSettings();

        // Frame-rate settings are applied explicitly once here, in addition to the VSync and
        // MaxFPS subscriptions made above.
        ApplyFPSSettings();

        return base.OnLoading();
    }

    /// <summary>
    /// Repairs values that may no longer match the current build. A saved language that
    /// TextsService no longer supports falls back to GetDefaultLanguage, and the fuel list is
    /// rebuilt or filtered.
    /// </summary>
    void ValidatePrefs() {
        if (!Serviceable.TextsService.IsSupported(prefs.language)) {
            prefs.language = GetDefaultLanguage();
        }

        ValidateAllowedFuel();
    }

    /// <summary>
    /// A null list means no choice has been stored yet, so it starts as every good that can be
    /// burned. The list is then filtered, whether loaded or fresh, to drop names that Settings no
    /// longer contains. For example, a stored list of A, B and X becomes A and B when X is no
    /// longer a good.
    /// </summary>
    void ValidateAllowedFuel() {
        if (prefs.fuelAllowedByDefault == null) {
            prefs.fuelAllowedByDefault = Serviceable.Settings.Goods
                                                    .Where(g => g.canBeBurned)
                                                    .ToNamesList();
        }

        prefs.fuelAllowedByDefault = prefs.fuelAllowedByDefault.Where(Serviceable.Settings.ContainsGood)
                                          .ToList();
    }

    /// <summary>
    /// On first run, when the key is absent, a ClientPrefs is built from sound limits and the
    /// detected language, and the first-run callback is registered. Otherwise the stored JSON is
    /// deserialized, and the first-run step is skipped.
    /// </summary>
    ClientPrefs LoadPrefs() {
        return !Serviceable.PrefsService.HasKey(Prefs.ClientPrefs)
            ? PreareInitialPrefs(new ClientPrefs(Serviceable.Sounds, GetDefaultLanguage()))
            : JSON.FromJson<ClientPrefs>(Serviceable.PrefsService
                                                    .GetString(Prefs.ClientPrefs));
    }

    /// <summary>
    /// Bindings go to their own prefs key. The reactive values are then copied into prefs, and the
    /// shadow distance is pushed to the render pipeline before the prefs object is serialized under
    /// the ClientPrefs key.
    /// </summary>
    public void Save() {
        SaveInputConfig();
        SaveProperties();
        AdjustRenderPipeline();
        Serviceable.PrefsService.SetString(Prefs.ClientPrefs, JSON.ToJson(prefs));
    }

    /// <summary>
    /// Console command. It replaces prefs in memory with defaults but does not persist them, and it
    /// does not save the cleared bindings; a later Save writes both.
    /// </summary>
    [Command("Debug.ResetUserSettings", "Resets user settings")]
    public void Reset() {
        // The log treats the first and last entries of Screen.resolutions as the smallest and
        // largest. First and Last throw if the list is empty.
        Log.Info($"[CP] Reseting client prefs. Min res: {Screen.resolutions.First()} max res: {Screen.resolutions.Last()}");
        // Removes binding overrides only on the first action map, the same map that
        // SaveInputConfig and LoadInputConfig use.
        Serviceable.InputService.Config.asset.actionMaps.First().RemoveAllBindingOverrides();
        prefs = new ClientPrefs(Serviceable.Sounds, GetDefaultLanguage());
        // Repeats the resolution choice already made by the ClientPrefs constructor.
        prefs.resolution = Screen.resolutions.Last();
        // Validation refills the fuel list, which is null in a fresh ClientPrefs, with all
        // burnable goods.
        ValidatePrefs();
        // Assigning a reactive Value only notifies subscribers when the value actually changes, so
        // resolution, quality and frame-rate handlers fire only for settings that differ from the
        // current ones. The first-run handheld check is not repeated, so TextboxAutoFocus takes
        // the ClientPrefs default.
        SetUpProperties();
        AdjustRenderPipeline();
        OnPrefsReset.OnNext(Unit.Default);
    }

    /// <summary>
    /// In debug mode, a configured debug language overrides detection. Otherwise the installed UI
    /// culture is matched against non-community language codes in three passes of decreasing
    /// precision.
    /// </summary>
    string GetDefaultLanguage() {
        if (Serviceable.IsDebugMode && Serviceable.Build.debugLanguage.IsNotNone())
            return Serviceable.Build.debugLanguage;

        // This query is lazy and is re-evaluated by each loop and by the final First call.
        var supportedLanguages = Serviceable.Settings.locaConfig.languages
                                            .Where(s => !s.isCommunity)
                                            .Select(s => s.code);

        var systemLanguage = CultureInfo.InstalledUICulture;

        // The first pass matches the full culture name. For a culture pt-BR, a code pt-BR wins
        // here even if a code pt is listed earlier, because the later passes run only when no full
        // match exists.
        foreach (var supportedLanguage in supportedLanguages)
            if (systemLanguage.Name == supportedLanguage)
                return supportedLanguage;

        // The second pass tries the two-letter code (pt in the example above), and the third pass
        // tries the three-letter code (por).
        foreach (var supportedLanguage in supportedLanguages)
            if (systemLanguage.TwoLetterISOLanguageName == supportedLanguage)
                return supportedLanguage;

        foreach (var supportedLanguage in supportedLanguages)
            if (systemLanguage.ThreeLetterISOLanguageName == supportedLanguage)
                return supportedLanguage;

        // With no match, the first non-community language is returned. This throws if the config
        // lists no non-community language.
        return supportedLanguages.First();
    }

    /// <summary>
    /// Registers the first-run adjustment as an init callback and passes the prefs object through
    /// unchanged.
    /// </summary>
    ClientPrefs PreareInitialPrefs(ClientPrefs clientPrefs) {
        Serviceable.Services.AddInitCallback(PreareInitialPrefsLate);
        return clientPrefs;
    }

    /// <summary>
    /// Runs when the registered init callback is invoked. It turns text-box autofocus off on
    /// handheld devices by setting the live property, so the change reaches stored prefs only
    /// through the next Save.
    /// </summary>
    void PreareInitialPrefsLate() { TextboxAutoFocus.Value = !Serviceable.PlatformService.IsHandheldDevice(); }

    /// <summary>
    /// Copies every stored value into its reactive property; only the volume, the tutorial flag and
    /// the fuel list get special handling.
    /// </summary>
    void SetUpProperties() {
        // Volumes are clamped only from above, to the caps in SoundReferences. For example, a
        // stored 0.8 with a cap of 0.6 loads as 0.6; low or negative values pass through
        // unchanged.
        MasterVolume.Value = Mathf.Min(prefs.masterVolume, Serviceable.Sounds.maxMasterVolume);
        EffectsVolume.Value = Mathf.Min(prefs.effectsVolume, Serviceable.Sounds.maxEffectsVolume);
        IntroVolume.Value = Mathf.Min(prefs.introVolume, Serviceable.Sounds.maxIntroVolume);
        MusicVolume.Value = Mathf.Min(prefs.musicVolume, Serviceable.Sounds.maxMusicVolume);
        AmbientVolume.Value = Mathf.Min(prefs.ambientVolume, Serviceable.Sounds.maxAmbientVolume);
        CameraMouseSensitivity.Value = prefs.cameraMouseSensitivity;
        CameraKeyboardSensitivity.Value = prefs.cameraKeyboardSensitivity;
        CameraRotationSensitivity.Value = prefs.cameraRotationSensitivity;
        CameraRotationInversion.Value = prefs.cameraRotationInversion;
        CameraZoomInversion.Value = prefs.cameraZoomInversion;
        CameraEdgeScrolling.Value = prefs.cameraEdgeScrolling;
        PerpendicularCamera.Value = prefs.perpendicularCamera;
        // The same assignment appears twice; the second has no further effect, since the value
        // does not change.
        PerpendicularCamera.Value = prefs.perpendicularCamera;
        UISize.Value = prefs.uiSize;
        AllowUnsupportedUISize.Value = prefs.allowUnsupportedUISize;
        UIScrollSensitivity.Value = prefs.uIScrollSensitivity;
        ShadowsFadeDistance.Value = prefs.shadowsFadeDistance;
        TextsSize.Value = prefs.textsSize;
        Resolution.Value = prefs.resolution;
        ScreenMode.Value = prefs.screenMode;
        GraphicsLevel.Value = prefs.graphicsLevel;
        ComplexEffects.Value = prefs.complexEffects;
        MuteInBackground.Value = prefs.muteInBackground;
        LightningFlashes.Value = prefs.lightningFlashes;
        ScreenFog.Value = prefs.screenFog;
        MotionBlur.Value = prefs.motionBlur;
        WorldMapGrid.Value = prefs.worldMapGrid;
        IngredientsTooltipEnabled.Value = prefs.ingredientsTooltipEnabled;
        RacePanelShownByDefault.Value = prefs.racePanelShownByDefault;
        IdleFarmersIndicatorEnabled.Value = prefs.idleFarmersIndicatorEnabled;
        ReverseBuildingRotation.Value = prefs.reverseBuildingRotation;
        MovingRecipesEnabled.Value = prefs.movingRecipesEnabled;
        PanCameraOutsideMainScreen.Value = prefs.panCameraOutsideMainScreen;

        // In debug mode, the build's skipTutorial flag forces the tutorial off without changing
        // prefs. SaveProperties copies this property back, though, so saving in that state stores
        // false.
        TutorialEnabled.Value = Serviceable.IsDebugMode
            ? prefs.tutorialEnabled && !Serviceable.Build.skipTutorial
            : prefs.tutorialEnabled;

        AutoTrackOrders.Value = prefs.autoTrackOrders;
        AutoCompleteTimedOrders.Value = prefs.autoCompleteTimedOrders;
        AutoCollectTradeRoutes.Value = prefs.autoCollectTradeRoutes;
        AutoLoadLimits.Value = prefs.autoLoadLimits;
        SaveStoragesLimits.Value = prefs.saveStoragesLimits;
        AutoResetRecipesPopup.Value = prefs.autoResetRecipesPopup;
        DefaultCampMode.Value = prefs.defaultCampMode;
        DefaultAutoPayment.Value = prefs.defaultAutoPayment;
        RawFoodDefaultConsumptionPermit.Value = prefs.rawFoodDefaultConsumptionPermit;
        ComplexNeedsDefaultConsumptionPermit.Value = prefs.complexNeedsDefaultConsumptionPermit;
        AllIngredientsByDefault.Value = prefs.allIngredientsByDefault;
        NoIngredientsByDefault.Value = prefs.noIngredientsByDefault;
        DisableAllRecipesByDefault.Value = prefs.disableAllRecipesByDefault;
        StopSacrificeAfterStormDefault.Value = prefs.stopSacrificeAfterStormDefault;
        TextboxAutoFocus.Value = prefs.textboxAutoFocus;
        VSync.Value = prefs.vSync;
        MaxFPS.Value = prefs.maxFPS;
        FPSCounter.Value = prefs.fpsCounter;
        Language.Value = prefs.language;

        AlertsLowFuel.Value = prefs.alertsLowFuel;
        AlertsNoDeposits.Value = prefs.alertsNoDeposits;
        AlertsNoNaturalResources.Value = prefs.alertsNoNaturalResources;
        AlertsNoFarmfields.Value = prefs.alertsNoFarmfields;
        AlertsLowFire.Value = prefs.alertsLowFire;
        AlertsLowFood.Value = prefs.alertsLowFood;
        AlertsStarvation.Value = prefs.alertsStarvation;
        AlertsCompletedOrders.Value = prefs.alertsCompletedOrders;
        AlertsCompletedTimedOrders.Value = prefs.alertsCompletedTimedOrders;
        AlertsNewcomers.Value = prefs.alertsNewcomers;
        AlertsSeasonRewards.Value = prefs.alertsSeasonRewards;
        AlertsLowResolve.Value = prefs.alertsLowResolve;
        AlertsFireDown.Value = prefs.alertsFireDown;
        AlertsVillagerLoss.Value = prefs.alertsVillagerLoss;
        AlertsBuildingLoss.Value = prefs.alertsBuildingLoss;
        AlertsTraderArrived.Value = prefs.alertsTraderArrived;
        AlertsTradeRouteCompleted.Value = prefs.alertsTradeRouteCompleted;
        AlertsForceTradeRouteCompleted.Value = prefs.alertsForceTradeRouteCompleted;
        AlertsUnseenRelics.Value = prefs.alertsUnseenRelics;
        AlertsUnstartedRelics.Value = prefs.alertsUnstartedRelics;
        AlertsNoFirekeeper.Value = prefs.alertsNoFirekeeper;
        AlertsTimeSpent.Value = prefs.alertsTimeSpent;
        AlertsBlight.Value = prefs.alertsBlight;
        AlertsDeadlyHostility.Value = prefs.alertsDeadlyHostility;
        AlertsUpcomingPayment.Value = prefs.alertsUpcomingPayment;
        DrizzleAutopause.Value = prefs.drizzleAutopause;
        ClearanceAutopause.Value = prefs.clearanceAutopause;
        StormAutopause.Value = prefs.stormAutopause;
        RegularGladeAutopause.Value = prefs.regularGladeAutopause;
        DangerousGladeAutopause.Value = prefs.dangerousGladeAutopause;
        ForbiddenGladeAutopause.Value = prefs.forbiddenGladeAutopause;
        TraderArrivalAutopause.Value = prefs.traderArrivalAutopause;
        TraderDepartureAutopause.Value = prefs.traderDepartureAutopause;
        NewcomersAutopause.Value = prefs.newcomersAutopause;
        PickMouseButton.Value = prefs.pickMouseButton;
        CameraMovementMouseButton.Value = prefs.cameraMovementMouseButton;
        CameraRotationMouseButton.Value = prefs.cameraRotationMouseButton;
        CancelMouseButton.Value = prefs.cancelMouseButton;
    }

    /// <summary>
    /// The exact mirror of SetUpProperties. The fuel list is not copied because it is shared by
    /// reference. Clamped volumes are saved in clamped form.
    /// </summary>
    void SaveProperties() {
        prefs.masterVolume = MasterVolume.Value;
        prefs.effectsVolume = EffectsVolume.Value;
        prefs.introVolume = IntroVolume.Value;
        prefs.musicVolume = MusicVolume.Value;
        prefs.ambientVolume = AmbientVolume.Value;
        prefs.cameraMouseSensitivity = CameraMouseSensitivity.Value;
        prefs.cameraKeyboardSensitivity = CameraKeyboardSensitivity.Value;
        prefs.cameraRotationInversion = CameraRotationInversion.Value;
        prefs.cameraZoomInversion = CameraZoomInversion.Value;
        prefs.cameraRotationSensitivity = CameraRotationSensitivity.Value;
        prefs.cameraEdgeScrolling = CameraEdgeScrolling.Value;
        prefs.perpendicularCamera = PerpendicularCamera.Value;
        prefs.uiSize = UISize.Value;
        prefs.allowUnsupportedUISize = AllowUnsupportedUISize.Value;
        prefs.uIScrollSensitivity = UIScrollSensitivity.Value;
        prefs.shadowsFadeDistance = ShadowsFadeDistance.Value;
        prefs.textsSize = TextsSize.Value;
        prefs.resolution = Resolution.Value;
        prefs.screenMode = ScreenMode.Value;
        prefs.graphicsLevel = GraphicsLevel.Value;
        prefs.complexEffects = ComplexEffects.Value;
        prefs.muteInBackground = MuteInBackground.Value;
        prefs.lightningFlashes = LightningFlashes.Value;
        prefs.screenFog = ScreenFog.Value;
        prefs.motionBlur = MotionBlur.Value;
        prefs.worldMapGrid = WorldMapGrid.Value;
        prefs.ingredientsTooltipEnabled = IngredientsTooltipEnabled.Value;
        prefs.racePanelShownByDefault = RacePanelShownByDefault.Value;
        prefs.idleFarmersIndicatorEnabled = IdleFarmersIndicatorEnabled.Value;
        prefs.reverseBuildingRotation = ReverseBuildingRotation.Value;
        prefs.movingRecipesEnabled = MovingRecipesEnabled.Value;
        prefs.panCameraOutsideMainScreen = PanCameraOutsideMainScreen.Value;

        prefs.autoTrackOrders = AutoTrackOrders.Value;
        prefs.autoCompleteTimedOrders = AutoCompleteTimedOrders.Value;
        prefs.autoCollectTradeRoutes = AutoCollectTradeRoutes.Value;
        prefs.autoLoadLimits = AutoLoadLimits.Value;
        prefs.saveStoragesLimits = SaveStoragesLimits.Value;
        prefs.autoResetRecipesPopup = AutoResetRecipesPopup.Value;
        prefs.defaultCampMode = DefaultCampMode.Value;
        prefs.defaultAutoPayment = DefaultAutoPayment.Value;
        prefs.rawFoodDefaultConsumptionPermit = RawFoodDefaultConsumptionPermit.Value;
        prefs.complexNeedsDefaultConsumptionPermit = ComplexNeedsDefaultConsumptionPermit.Value;
        prefs.allIngredientsByDefault = AllIngredientsByDefault.Value;
        prefs.noIngredientsByDefault = NoIngredientsByDefault.Value;
        prefs.disableAllRecipesByDefault = DisableAllRecipesByDefault.Value;
        prefs.stopSacrificeAfterStormDefault = StopSacrificeAfterStormDefault.Value;
        prefs.textboxAutoFocus = TextboxAutoFocus.Value;
        prefs.tutorialEnabled = TutorialEnabled.Value;
        prefs.vSync = VSync.Value;
        prefs.maxFPS = MaxFPS.Value;
        prefs.fpsCounter = FPSCounter.Value;
        prefs.language = Language.Value;

        prefs.alertsLowFuel = AlertsLowFuel.Value;
        prefs.alertsNoDeposits = AlertsNoDeposits.Value;
        prefs.alertsNoNaturalResources = AlertsNoNaturalResources.Value;
        prefs.alertsNoFarmfields = AlertsNoFarmfields.Value;
        prefs.alertsLowFire = AlertsLowFire.Value;
        prefs.alertsLowFood = AlertsLowFood.Value;
        prefs.alertsStarvation = AlertsStarvation.Value;
        prefs.alertsCompletedOrders = AlertsCompletedOrders.Value;
        prefs.alertsCompletedTimedOrders = AlertsCompletedTimedOrders.Value;
        prefs.alertsNewcomers = AlertsNewcomers.Value;
        prefs.alertsSeasonRewards = AlertsSeasonRewards.Value;
        prefs.alertsLowResolve = AlertsLowResolve.Value;
        prefs.alertsFireDown = AlertsFireDown.Value;
        prefs.alertsVillagerLoss = AlertsVillagerLoss.Value;
        prefs.alertsBuildingLoss = AlertsBuildingLoss.Value;
        prefs.alertsTraderArrived = AlertsTraderArrived.Value;
        prefs.alertsTradeRouteCompleted = AlertsTradeRouteCompleted.Value;
        prefs.alertsForceTradeRouteCompleted = AlertsForceTradeRouteCompleted.Value;
        prefs.alertsUnseenRelics = AlertsUnseenRelics.Value;
        prefs.alertsUnstartedRelics = AlertsUnstartedRelics.Value;
        prefs.alertsNoFirekeeper = AlertsNoFirekeeper.Value;
        prefs.alertsTimeSpent = AlertsTimeSpent.Value;
        prefs.alertsBlight = AlertsBlight.Value;
        prefs.alertsDeadlyHostility = AlertsDeadlyHostility.Value;
        prefs.alertsUpcomingPayment = AlertsUpcomingPayment.Value;

        prefs.drizzleAutopause = DrizzleAutopause.Value;
        prefs.clearanceAutopause = ClearanceAutopause.Value;
        prefs.stormAutopause = StormAutopause.Value;
        prefs.regularGladeAutopause = RegularGladeAutopause.Value;
        prefs.dangerousGladeAutopause = DangerousGladeAutopause.Value;
        prefs.forbiddenGladeAutopause = ForbiddenGladeAutopause.Value;
        prefs.traderArrivalAutopause = TraderArrivalAutopause.Value;
        prefs.traderDepartureAutopause = TraderDepartureAutopause.Value;
        prefs.newcomersAutopause = NewcomersAutopause.Value;

        prefs.pickMouseButton = PickMouseButton.Value;
        prefs.cameraMovementMouseButton = CameraMovementMouseButton.Value;
        prefs.cameraRotationMouseButton = CameraRotationMouseButton.Value;
        prefs.cancelMouseButton = CancelMouseButton.Value;
    }

    /// <summary>
    /// MaxFPS goes to Application.targetFrameRate and VSync to QualitySettings.vSyncCount. In Unity
    /// a nonzero vSyncCount makes the target frame rate be ignored, so with the defaults (vSync 1,
    /// maxFPS 60) the display refresh sets the pace.
    /// </summary>
    void ApplyFPSSettings() {
        Application.targetFrameRate = MaxFPS.Value;
        QualitySettings.vSyncCount = VSync.Value;
    }

    /// <summary>
    /// Subscribed after SetUpProperties, so UniRx's ReactiveProperty hands each handler the loaded
    /// value at once, applying stored resolution, screen mode, quality and frame rate on load.
    /// Resolution and ScreenMode share one handler that reads both values.
    /// </summary>
    void PrepareForVideoSettings() {
        Resolution.Subscribe(ApplyVideoSettings);
        ScreenMode.Subscribe(ApplyVideoSettings);
        GraphicsLevel.Subscribe(ApplyGraphicsLevel);
        VSync.Subscribe(ApplyFPSSettings);
        MaxFPS.Subscribe(ApplyFPSSettings);
    }

    /// <summary>
    /// As with the video settings, the current cursor confinement setting is applied as soon as the
    /// subscription is made.
    /// </summary>
    void PrepareForOtherSettings() {
        PanCameraOutsideMainScreen.Subscribe(AdjustPanCameraOutsideScreen);
    }

    /// <summary>
    /// Confines the cursor to the game window while the option is on; otherwise it releases the
    /// cursor.
    /// </summary>
    void AdjustPanCameraOutsideScreen(bool isOn) {
        Cursor.lockState = isOn
        ? CursorLockMode.Confined
        : CursorLockMode.None;
    }

    /// <summary>
    /// Reads both properties rather than the emitted value, so a change to either one re-applies
    /// the full resolution and mode.
    /// </summary>
    void ApplyVideoSettings() {
        Screen.SetResolution(Resolution.Value.width, Resolution.Value.height,
                             ScreenMode.Value);
    }

    /// <summary>
    /// The shadow distance is re-applied after the quality change, so the render pipeline asset
    /// that is current afterwards also gets the stored distance.
    /// </summary>
    void ApplyGraphicsLevel(GraphicsLevel level) {
        SetQualityLevel(level);
        AdjustRenderPipeline();
    }

    /// <summary>
    /// Finds the quality level by comparing the enum member's name with Unity's quality level
    /// names; the level must have exactly the same name (GraphicsLevel.High needs a level called
    /// High). With no match, an error is logged and the current quality level is kept.
    /// </summary>
    static void SetQualityLevel(GraphicsLevel level) {
        var names = QualitySettings.names;
        for (var i = 0; i < names.Length; i++)
            if (names[i] == level.ToString()) {
                QualitySettings.SetQualityLevel(i);
                return;
            }

        Log.Error($"Can't find settings for {level}");
    }

    /// <summary>
    /// The cast requires the active pipeline asset to be a UniversalRenderPipelineAsset. Changing
    /// ShadowsFadeDistance alone does nothing until Save, Reset or a graphics level change calls
    /// this method.
    /// </summary>
    void AdjustRenderPipeline() {
        ((UniversalRenderPipelineAsset)GraphicsSettings.currentRenderPipeline).shadowDistance =
            ShadowsFadeDistance.Value;
    }

    /// <summary>
    /// Stores only the overrides on the first action map, as JSON under a separate prefs key from
    /// the ClientPrefs data.
    /// </summary>
    public void SaveInputConfig() {
        var data = Serviceable.InputService.Config.asset.actionMaps.First().SaveBindingOverridesAsJson();

        Serviceable.PrefsService.SetString(Prefs.InputConfig, data);
    }

    /// <summary>
    /// Called during loading before the properties are set up. With the reset switch, the stored
    /// overrides are deleted and nothing is applied, so default bindings stay active until a Save
    /// stores them again.
    /// </summary>
    void LoadInputConfig() {
        if (new CommandLineArgsReader().HasKey(resetKeybindsFlag)) {
            Log.Info("Clearing keybinds!");
            Serviceable.PrefsService.DeleteKey(Prefs.InputConfig);
            return;
        }

        var data = Serviceable.PrefsService.GetString(Prefs.InputConfig);
        Serviceable.InputService.Config.asset.actionMaps.First().LoadBindingOverridesFromJson(data);
    }


    /// <summary>
    /// Serialized form of the settings. Field initializers are the defaults for the parameterless
    /// constructor. The two-argument constructor also adapts resolution, effects, volumes and UI
    /// size to the current machine and sound caps.
    /// </summary>
    public class ClientPrefs {
        public float masterVolume = .5f;
        public float musicVolume = .5f;
        public float ambientVolume = .5f;
        public float effectsVolume = .5f;
        public float introVolume = .5f;

        public float cameraMouseSensitivity = .5f;
        public float cameraKeyboardSensitivity = .5f;
        public float cameraRotationSensitivity = .5f;

        public float textsSize = 1f;
        public float uiSize = .9f;
        public float uIScrollSensitivity = 40f;
        public float shadowsFadeDistance = 30f;

        /// <summary>
        /// The parameterless path starts at High, the same level that GetInitialGraphicLevel
        /// returns.
        /// </summary>
        public GraphicsLevel graphicsLevel = Rendania.Model.Options.GraphicsLevel.High;
        public int vSync = 1;
        public int maxFPS = 60;

        public bool tutorialEnabled = true;
        public bool complexEffects = true;
        public bool autoTrackOrders = true;
        public bool autoCompleteTimedOrders = true;
        public bool autoCollectTradeRoutes = true;
        public bool autoLoadLimits;
        public bool saveStoragesLimits = true;
        public bool autoResetRecipesPopup = true;
        public int defaultCampMode = 0;
        public int defaultAutoPayment;
        public bool rawFoodDefaultConsumptionPermit = true;
        public bool complexNeedsDefaultConsumptionPermit = true;
        public bool allIngredientsByDefault;
        public bool noIngredientsByDefault;
        public bool disableAllRecipesByDefault;
        public bool stopSacrificeAfterStormDefault;
        /// <summary>
        /// Starts null; ValidateAllowedFuel replaces null with all burnable goods.
        /// </summary>
        public List<string> fuelAllowedByDefault;

        public bool muteInBackground = false;
        public bool cameraRotationInversion = false;
        public bool cameraZoomInversion = false;
        public bool cameraEdgeScrolling = true;
        public bool perpendicularCamera = false;
        public bool allowUnsupportedUISize = false;
        public bool lightningFlashes = true;
        public bool screenFog = true;
        public bool motionBlur = true;
        public bool deapthOfField = true;
        public bool chromaticAberration = true;
        public bool worldMapGrid = false;
        public bool ingredientsTooltipEnabled = true;
        public bool racePanelShownByDefault = false;
        public bool idleFarmersIndicatorEnabled = false;
        public bool movingRecipesEnabled = true;
        public bool reverseBuildingRotation = false;
        public bool textboxAutoFocus = true;
        /// <summary>
        /// Left at default by the parameterless constructor; the two-argument constructor sets it
        /// from Screen.resolutions.
        /// </summary>
        public Resolution resolution;
        public FullScreenMode screenMode;
        public bool fpsCounter = false;
        public string language;
        public bool panCameraOutsideMainScreen = false;

        public bool alertsLowFuel = true;
        public bool alertsNoDeposits = true;
        public bool alertsNoNaturalResources = true;
        public bool alertsNoFarmfields = true;
        public bool alertsLowFire = true;
        public bool alertsLowFood = true;
        public bool alertsStarvation = true;
        public bool alertsCompletedOrders = true;
        public bool alertsCompletedTimedOrders = true;
        public bool alertsNewcomers = true;
        public bool alertsSeasonRewards = true;
        public bool alertsLowResolve = true;
        public bool alertsFireDown = true;
        public bool alertsVillagerLoss = true;
        public bool alertsBuildingLoss = true;
        public bool alertsTraderArrived = true;
        public bool alertsTradeRouteCompleted = true;
        public bool alertsForceTradeRouteCompleted = false;
        public bool alertsUnseenRelics = true;
        public bool alertsUnstartedRelics = true;
        public bool alertsNoFirekeeper = true;
        public bool alertsTimeSpent = false;
        public bool alertsBlight = true;
        public bool alertsDeadlyHostility = true;
        public bool alertsUpcomingPayment = true;

        public bool drizzleAutopause = false;
        public bool clearanceAutopause = false;
        public bool stormAutopause = false;
        public bool regularGladeAutopause = false;
        public bool dangerousGladeAutopause = false;
        public bool forbiddenGladeAutopause = false;
        public bool traderArrivalAutopause = false;
        public bool traderDepartureAutopause = false;
        public bool newcomersAutopause = false;

        public int pickMouseButton;
        public int cameraMovementMouseButton = 1;
        public int cameraRotationMouseButton = 2;
        public int cancelMouseButton = 1;

        public ClientPrefs() { }

        /// <summary>
        /// Builds first-run prefs. The last listed screen resolution and full-screen window mode
        /// are used. Complex effects are enabled only where compute shaders are supported, and each
        /// volume starts at its cap, so the clamp in SetUpProperties leaves it as is.
        /// </summary>
        public ClientPrefs(SoundReferences sounds, string language) {
            this.language = language;
            resolution = Screen.resolutions.Last();
            screenMode = FullScreenMode.FullScreenWindow;
            graphicsLevel = GetInitialGraphicLevel();
            complexEffects = SystemInfo.supportsComputeShaders;
            masterVolume = sounds.maxMasterVolume;
            musicVolume = sounds.maxMusicVolume;
            ambientVolume = sounds.maxAmbientVolume;
            effectsVolume = sounds.maxEffectsVolume;
            introVolume = sounds.maxIntroVolume;
            uiSize = GetInitialUISize();
        }

        GraphicsLevel GetInitialGraphicLevel() {
            return Rendania.Model.Options.GraphicsLevel.High;
        }

        /// <summary>
        /// Windows at most 1280 pixels wide get a larger UI: 1280 gives 1.1, while 1920 gives 0.9
        /// in a build and 1 in the editor.
        /// </summary>
        float GetInitialUISize() {
            if (Screen.width <= 1280) return 1.1f;
            return Application.isEditor ? 1f : .9f;
        }
    }
}
}
