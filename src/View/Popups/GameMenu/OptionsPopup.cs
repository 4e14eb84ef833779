/*
 * Shows the options window and binds each control both ways to ClientPrefsService: stored values
 * are copied into the widgets, and widget changes flow back through reactive subscriptions. The
 * first Show runs a one-time setup that builds the dropdown lists, writes current values and only
 * then attaches the change subscriptions and button callbacks. Every Show then refreshes values
 * and the per-showing parts. Close saves preferences and building shortcuts, hides the popup and
 * calls the callback Show stored. Reset, language change and tutorial skip each wait for a yes/no
 * decision popup, and Twitch events hide or restore the shared button row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Model.Options;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Popups.GameMenu
{
    /// <summary>
    /// Keeps no setting values of its own: beyond the serialized widget references it holds only
    /// the stored hide callback and the one-time setup flag, and every displayed value lives in
    /// ClientPrefsService. GetText, GetDecisionPopup, AnimateShow, ReleaseSpace, SetActive and
    /// IsDebugMode are used without being declared in this class, so they come from the Popup base
    /// chain.
    /// </summary>
    public class OptionsPopup : Popup
    {
        /// <summary>
        /// Upper bound given to uiSizeSlider while AllowUnsupportedUISize is off. GetMaxUISIze
        /// chooses between this and unsupportedMaxUISize, so with these defaults the slider tops
        /// out at 1.1 or at 2.
        /// </summary>
        [Header("Settings")]
        [SerializeField] private float defaultMaxUISize = 1.1f;
        /// <summary>
        /// Larger bound used once the player allows unsupported sizes. If this is set below a
        /// stored UISize, the slider clamps that value as soon as the bound is applied.
        /// </summary>
        [SerializeField] private float unsupportedMaxUISize = 2f;

        // Volume
        [SerializeField] private Slider masterVolumeSlider;
        [SerializeField] private Slider effectsVolumeSlider;
        [SerializeField] private Slider musicVolumeSlider;
        [SerializeField] private Slider ambientVolumeSlider;
        [SerializeField] private Slider introVolumeSlider;

        // Control
        [SerializeField] private Slider cameraMouseSensitivitySlider;
        [SerializeField] private Slider cameraKeyboardSensitivitySlider;
        [SerializeField] private Slider cameraRotationSensitivitySlider;
        [SerializeField] private Toggle cameraRotationInversionToggle;
        [SerializeField] private Toggle cameraZoomInversionToggle;
        [SerializeField] private Toggle cameraEdgeScrollingToggle;
        [SerializeField] private Toggle perpendicularCameraToggle;

        // Video
        [SerializeField] private TMP_Dropdown resolutionDropdown;
        /// <summary>
        /// Its option list is built from FullScreenMode in enum order, so a dropdown index is cast
        /// straight to the enum and back. Reordering the entries would break that identity.
        /// </summary>
        [SerializeField] private TMP_Dropdown screenModeDropdown;
        [SerializeField] private TMP_Dropdown languageDropdown;
        /// <summary>
        /// Shows three levels normally and a fourth, Rec, only while IsDebugMode is set. Indices
        /// map to levels through GetCurrentGraphicsLevel and GetGraphicsLevelFromOption.
        /// </summary>
        [SerializeField] private TMP_Dropdown graphicsDropdown;
        /// <summary>
        /// Its index is stored unchanged as the VSync preference. Index 0 is the only value that
        /// leaves the max FPS slider visible.
        /// </summary>
        [SerializeField] private TMP_Dropdown vsyncDropdown;
        [SerializeField] private TMP_Dropdown defaultCampModeDropdown;
        [SerializeField] private TMP_Dropdown defaultAutoPaymentDropdown;
        /// <summary>
        /// Changing it moves uiSizeSlider's upper bound and re-sends the current text size; see
        /// SetAllowUnsupportedUISize.
        /// </summary>
        [SerializeField] private Toggle allowUnsupportedUISizeToggle;
        [SerializeField] private Slider textsSizeSlider;
        [SerializeField] private Slider uiSizeSlider;
        /// <summary>
        /// Emits floats, but its subscription rounds them to whole frames before storing MaxFPS.
        /// </summary>
        [SerializeField] private Slider maxFPSSlider;
        [SerializeField] private Slider uiScrollSensitivitySlider;
        [SerializeField] private Slider shadowsFadeDistanceSlider;
        /// <summary>
        /// Updated from the MaxFPS preference stream set up in PrepareCounters rather than from the
        /// slider directly, so any writer of MaxFPS refreshes this label.
        /// </summary>
        [SerializeField] private TMP_Text maxFPSCounter;
        [SerializeField] private Toggle fpsCounter;
        [SerializeField] private TMP_Text gpuText;
        /// <summary>
        /// Declared with the video controls, but EditorSetUp looks it up under the control section
        /// path.
        /// </summary>
        [SerializeField] private Toggle panCameraOutsideMainScreenToggle;

        // Gameplay
        [SerializeField] private Toggle autoResetRecipesPopupToggle;
        [SerializeField] private Toggle autoTrackOrdersToggle;
        [SerializeField] private Toggle autoCompleteTimedOrdersToggle;
        [SerializeField] private Toggle autoCollectTradeRoutesToggle;
        [SerializeField] private Toggle autoLoadLimitsToggle;
        [SerializeField] private Toggle saveStoragesLimitsToggle;
        [SerializeField] private Toggle rawFoodDefaultConsumptionPermitToggle;
        [SerializeField] private Toggle complexNeedsDefaultConsumptionPermitToggle;
        [SerializeField] private Toggle allIngredientsByDefaultToggle;
        /// <summary>
        /// Paired with allIngredientsByDefaultToggle. When one is switched on while the other's
        /// preference is set, SetUpInputs switches the other off.
        /// </summary>
        [SerializeField] private Toggle noIngredientsByDefaultToggle;
        [SerializeField] private Toggle disableAllRecipesByDefaultToggle;
        [SerializeField] private Toggle stopSacrificeAfterStormDefaultToggle;
        [SerializeField] private Toggle ingredientsTooltipToggle;
        [SerializeField] private Toggle racePanelShownByDefaultToggle;
        [SerializeField] private Toggle idleFarmersIndicatorEnabledToggle;
        [SerializeField] private Toggle reverseBuildingRotationToggle;
        [SerializeField] private Toggle movingRecipesEnabledToggle;

        // Gameplay - effects
        [SerializeField] private Toggle complexEffectsToggle;
        [SerializeField] private Toggle muteInBackgroundToggle;
        [SerializeField] private Toggle lightningFlashesToggle;
        [SerializeField] private Toggle screenFogToggle;
        [SerializeField] private Toggle motionBlurToggle;
        [SerializeField] private Toggle worldMapGridToggle;
        [SerializeField] private Toggle textboxAutoFocusToggle;

        // Notifications - alerts
        [SerializeField] private Toggle alertsLowFuelToggle;
        [SerializeField] private Toggle alertsNoDepositsToggle;
        [SerializeField] private Toggle alertsNoNaturalResourcesToggle;
        [SerializeField] private Toggle alertsNoFarmfieldsToggle;
        [SerializeField] private Toggle alertsLowFireToggle;
        [SerializeField] private Toggle alertsLowFoodToggle;
        [SerializeField] private Toggle alertsStarvationToggle;
        [SerializeField] private Toggle alertsCompletedOrdersToggle;
        [SerializeField] private Toggle alertsCompletedTimedOrdersToggle;
        [SerializeField] private Toggle alertsNewcomersToggle;
        [SerializeField] private Toggle alertsSeasonRewardsToggle;
        [SerializeField] private Toggle alertsLowResolveToggle;
        [SerializeField] private Toggle alertsFireDownToggle;
        [SerializeField] private Toggle alertsVillagerLossToggle;
        [SerializeField] private Toggle alertsBuildingLossToggle;
        [SerializeField] private Toggle alertsTraderArrivedToggle;
        [SerializeField] private Toggle alertsTradeRouteCompletedToggle;
        [SerializeField] private Toggle alertsForceTradeRouteCompletedToggle;
        [SerializeField] private Toggle alertsUnseenRelicsToggle;
        [SerializeField] private Toggle alertsUnstartedRelicsToggle;
        [SerializeField] private Toggle alertsNoFirekeeperToggle;
        [SerializeField] private Toggle alertsTimeSpentToggle;
        [SerializeField] private Toggle alertsBlightToggle;
        [SerializeField] private Toggle alertsDeadlyHostilityToggle;
        [SerializeField] private Toggle alertsUpcomingPaymentToggle;

        // Notification - autopause
        [SerializeField] private Toggle drizzleAutopauseToggle;
        [SerializeField] private Toggle clearanceAutopauseToggle;
        [SerializeField] private Toggle stormAutopauseToggle;
        [SerializeField] private Toggle regularGladeAutopauseToggle;
        [SerializeField] private Toggle dangerousGladeAutopauseToggle;
        [SerializeField] private Toggle forbiddenGladeAutopauseToggle;
        [SerializeField] private Toggle traderArrivalAutopauseToggle;
        [SerializeField] private Toggle traderDepartureAutopauseToggle;
        [SerializeField] private Toggle newcomersAutopauseToggle;

        // Shared
        [SerializeField] private GameObject buttonsContent;
        /// <summary>
        /// Close, Reset and SkipTut sit under Content/SharedContent, which is the object held in
        /// buttonsContent. Hiding that object for Twitch options therefore removes all three
        /// together.
        /// </summary>
        [SerializeField] private Button closeButton;
        [SerializeField] private Button resetButton;
        [SerializeField] private Button tutorialSkipButton;
        /// <summary>
        /// Lives under the Twitch content rather than SharedContent and also calls Close, so the
        /// popup can still be closed while buttonsContent is hidden.
        /// </summary>
        [SerializeField] private Button twitchCloseButton;
        [SerializeField] private OptionsGenderPicker genderPicker;
        /// <summary>
        /// Pool of fuel rows reused across showings. SetUpAllowedFuels fills one row per burnable
        /// good, in order, and passes the used count to HideRest.
        /// </summary>
        [SerializeField] private List<AllowedFuelToggle> allowedFuelsSlots = null;
        [SerializeField] private LayoutGroup[] layouts = null;

        /// <summary>
        /// Replaced on every Show and invoked at the end of Close without a null check, so Close
        /// relies on Show having run first.
        /// </summary>
        private Action onHide = null;
        /// <summary>
        /// Guards Initialize so subscriptions and button callbacks are attached only once.
        /// Attaching them again on a later Show would stack duplicate handlers on every control.
        /// </summary>
        private bool initialized = false;


        /// <summary>
        /// Order matters here. Dropdown option lists must exist before SetValues writes indices
        /// into them. SetValues runs before SetUpInputs, so this first round of widget assignments
        /// cannot echo back into the preferences through subscriptions that do not exist yet.
        /// </summary>
        private void Initialize()
        {
            PrepareForEvents();
            PrepareCounters();
            SetUpDropdowns();
            SetUpButons();
            SetValues();
            SetUpInputs();

            // Set only after every step has finished. If a step throws, the next Show runs the
            // whole sequence again.
            initialized = true;
        }

        /// <summary>
        /// Subscribes to the two Twitch blackboard streams. AddTo(this) ties both subscriptions to
        /// this component's lifetime, so they are disposed when its GameObject is destroyed, not
        /// when the popup hides.
        /// </summary>
        private void PrepareForEvents()
        {
            BlackboardService.TwitchOptionsEnabled
                .Subscribe(_ => OnTwitchOptionsEnabled())
                .AddTo(this);
            BlackboardService.TwitchOptionsDisabled
                .Subscribe(_ => OnTwitchOptionsDisabled())
                .AddTo(this);
        }

        /// <summary>
        /// Entry point for opening the popup. On the first call Initialize has already run
        /// SetValues, so values are written twice then. On later calls the subscriptions are live,
        /// so each widget whose value actually changes fires its handler, which writes that same
        /// value back to its preference with a forced notification.
        /// </summary>
        public void Show(Action onHide, bool tutorialSkipEnabled = false)
        {
            if (!initialized)
                Initialize();

            this.onHide = onHide;

            // Refreshes the widgets on every opening, so preference changes made elsewhere since
            // the last showing are displayed.
            SetValues();
            // Rebuilt on every showing, unlike the dropdowns, so the fuel rows follow the current
            // Settings.Goods list.
            SetUpAllowedFuels();
            SetUpTutorialSkip(tutorialSkipEnabled);
            SetUpComplexEffects();
            SetUpGenderPicker();
            // Uses the stored VSync value rather than the dropdown, so the max FPS row's
            // visibility matches the saved setting: the row is shown only for 0.
            RefreshMaxFPS(ClientPrefsService.VSync.Value);
            SetUpStaticTexts();
            // Runs last, after every widget holds its final value.
            AnimateShow();
        }

        private void SetUpStaticTexts()
        {
            // Reads the GPU name Unity reports, on each showing.
            gpuText.text = SystemInfo.graphicsDeviceName;
        }

        /// <summary>
        /// Drives maxFPSCounter from the MaxFPS preference. As a UniRx reactive property, MaxFPS
        /// pushes its current value on subscription, so the label is filled during Initialize. It
        /// then follows every later write, including the rounded value coming from maxFPSSlider.
        /// </summary>
        private void PrepareCounters()
        {
            ClientPrefsService.MaxFPS
                .Subscribe(fps => { maxFPSCounter.SetText(fps.ToString()); })
                .AddTo(this);
        }

        /// <summary>
        /// Walks Settings.Goods in order and gives each good with canBeBurned a slot at the next
        /// index. Example: goods A (burnable), B (not burnable) and C (burnable) give slot 0 to A
        /// and slot 1 to C, and HideRest receives 2.
        /// </summary>
        private void SetUpAllowedFuels()
        {
            var slotId = 0;
            foreach (var good in Settings.Goods)
            {
                if (!good.canBeBurned)
                    continue;

                // slotId++ passes the current index and then advances it, so after the loop slotId
                // equals the number of burnable goods.
                this.GetOrCreate(allowedFuelsSlots, slotId++).SetUp(good);
            }

            // Slots at index slotId and above belong to no shown good. With no burnable goods,
            // slotId stays 0 and HideRest is called with 0.
            this.HideRest(allowedFuelsSlots, slotId);
        }

        private void SetUpGenderPicker()
        {
            genderPicker.SetUp();
        }

        /// <summary>
        /// Copies every preference into its widget. Some orders inside matter: slider maximums are
        /// set before values, both for volume (in SetUpSoundsValues) and for UI size below, so a
        /// stored value above the slider's previous maximum is not clamped down. Called from
        /// Initialize, from Show and after a reset.
        /// </summary>
        private void SetValues()
        {
            SetUpSoundsValues();
            SetUpAlertsValues();
            SetUpAutopauseValues();
            cameraMouseSensitivitySlider.value = ClientPrefsService.CameraMouseSensitivity.Value;
            cameraKeyboardSensitivitySlider.value = ClientPrefsService.CameraKeyboardSensitivity.Value;
            cameraRotationSensitivitySlider.value = ClientPrefsService.CameraRotationSensitivity.Value;
            // Index of the saved resolution inside Screen.resolutions, or 0 when it is not listed.
            resolutionDropdown.value = GetCurrentScreenResolution();
            // Casts the enum to an index. This works because the options come from FullScreenMode
            // in enum order and its values run contiguously from 0 to 3.
            screenModeDropdown.value = (int)ClientPrefsService.ScreenMode.Value;
            graphicsDropdown.value = GetCurrentGraphicsLevel();
            // Once subscriptions are live, this assignment can fire LanguageChanged. That handler
            // returns early, because the index already matches the stored language.
            languageDropdown.value = GetCurrentLanguageIndex();
            defaultCampModeDropdown.value = ClientPrefsService.DefaultCampMode.Value;
            defaultAutoPaymentDropdown.value = ClientPrefsService.DefaultAutoPayment.Value;
            // A stored 0, 1 or 2 maps directly onto the three VSync entries.
            vsyncDropdown.value = ClientPrefsService.VSync.Value;
            maxFPSSlider.value = ClientPrefsService.MaxFPS.Value;
            fpsCounter.isOn = ClientPrefsService.FPSCounter.Value;
            // On showings after the first, a change here fires SetAllowUnsupportedUISize, which
            // also re-sends TextsSize.
            allowUnsupportedUISizeToggle.isOn = ClientPrefsService.AllowUnsupportedUISize.Value;
            textsSizeSlider.value = ClientPrefsService.TextsSize.Value;
            // The maximum is set first, from the stored AllowUnsupportedUISize flag. Example: with
            // the flag on and a stored UISize of 1.5, the bound becomes 2 and 1.5 fits. If the
            // value were set first against a 1.1 bound, the slider would clamp it to 1.1.
            uiSizeSlider.maxValue = GetMaxUISIze();
            uiSizeSlider.value = ClientPrefsService.UISize.Value;
            uiScrollSensitivitySlider.value = ClientPrefsService.UIScrollSensitivity.Value;
            shadowsFadeDistanceSlider.value = ClientPrefsService.ShadowsFadeDistance.Value;
            complexEffectsToggle.isOn = ClientPrefsService.ComplexEffects.Value;
            muteInBackgroundToggle.isOn = ClientPrefsService.MuteInBackground.Value;
            lightningFlashesToggle.isOn = ClientPrefsService.LightningFlashes.Value;
            screenFogToggle.isOn = ClientPrefsService.ScreenFog.Value;
            motionBlurToggle.isOn = ClientPrefsService.MotionBlur.Value;
            worldMapGridToggle.isOn = ClientPrefsService.WorldMapGrid.Value;
            panCameraOutsideMainScreenToggle.isOn = ClientPrefsService.PanCameraOutsideMainScreen.Value;
            autoTrackOrdersToggle.isOn = ClientPrefsService.AutoTrackOrders.Value;
            autoCompleteTimedOrdersToggle.isOn = ClientPrefsService.AutoCompleteTimedOrders.Value;
            autoCollectTradeRoutesToggle.isOn = ClientPrefsService.AutoCollectTradeRoutes.Value;
            autoLoadLimitsToggle.isOn = ClientPrefsService.AutoLoadLimits.Value;
            saveStoragesLimitsToggle.isOn = ClientPrefsService.SaveStoragesLimits.Value;
            autoResetRecipesPopupToggle.isOn = ClientPrefsService.AutoResetRecipesPopup.Value;
            rawFoodDefaultConsumptionPermitToggle.isOn = ClientPrefsService.RawFoodDefaultConsumptionPermit.Value;
            complexNeedsDefaultConsumptionPermitToggle.isOn = ClientPrefsService.ComplexNeedsDefaultConsumptionPermit.Value;
            allIngredientsByDefaultToggle.isOn = ClientPrefsService.AllIngredientsByDefault.Value;
            noIngredientsByDefaultToggle.isOn = ClientPrefsService.NoIngredientsByDefault.Value;
            disableAllRecipesByDefaultToggle.isOn = ClientPrefsService.DisableAllRecipesByDefault.Value;
            stopSacrificeAfterStormDefaultToggle.isOn = ClientPrefsService.StopSacrificeAfterStormDefault.Value;
            ingredientsTooltipToggle.isOn = ClientPrefsService.IngredientsTooltipEnabled.Value;
            racePanelShownByDefaultToggle.isOn = ClientPrefsService.RacePanelShownByDefault.Value;
            idleFarmersIndicatorEnabledToggle.isOn = ClientPrefsService.IdleFarmersIndicatorEnabled.Value;
            reverseBuildingRotationToggle.isOn = ClientPrefsService.ReverseBuildingRotation.Value;
            movingRecipesEnabledToggle.isOn = ClientPrefsService.MovingRecipesEnabled.Value;
            cameraRotationInversionToggle.isOn = ClientPrefsService.CameraRotationInversion.Value;
            cameraZoomInversionToggle.isOn = ClientPrefsService.CameraZoomInversion.Value;
            cameraEdgeScrollingToggle.isOn = ClientPrefsService.CameraEdgeScrolling.Value;
            perpendicularCameraToggle.isOn = ClientPrefsService.PerpendicularCamera.Value;
            textboxAutoFocusToggle.isOn = ClientPrefsService.TextboxAutoFocus.Value;
        }

        /// <summary>
        /// One toggle per alert preference. This block pairs with the alert block in SetUpInputs,
        /// so a new alert needs an entry here, one there and one in EditorSetUp.
        /// </summary>
        private void SetUpAlertsValues()
        {
            alertsLowFuelToggle.isOn = ClientPrefsService.AlertsLowFuel.Value;
            alertsNoDepositsToggle.isOn = ClientPrefsService.AlertsNoDeposits.Value;
            alertsNoNaturalResourcesToggle.isOn = ClientPrefsService.AlertsNoNaturalResources.Value;
            alertsNoFarmfieldsToggle.isOn = ClientPrefsService.AlertsNoFarmfields.Value;
            alertsLowFireToggle.isOn = ClientPrefsService.AlertsLowFire.Value;
            alertsLowFoodToggle.isOn = ClientPrefsService.AlertsLowFood.Value;
            alertsStarvationToggle.isOn = ClientPrefsService.AlertsStarvation.Value;
            alertsCompletedOrdersToggle.isOn = ClientPrefsService.AlertsCompletedOrders.Value;
            alertsCompletedTimedOrdersToggle.isOn = ClientPrefsService.AlertsCompletedTimedOrders.Value;
            alertsNewcomersToggle.isOn = ClientPrefsService.AlertsNewcomers.Value;
            alertsSeasonRewardsToggle.isOn = ClientPrefsService.AlertsSeasonRewards.Value;
            alertsLowResolveToggle.isOn = ClientPrefsService.AlertsLowResolve.Value;
            alertsFireDownToggle.isOn = ClientPrefsService.AlertsFireDown.Value;
            alertsVillagerLossToggle.isOn = ClientPrefsService.AlertsVillagerLoss.Value;
            alertsBuildingLossToggle.isOn = ClientPrefsService.AlertsBuildingLoss.Value;
            alertsTraderArrivedToggle.isOn = ClientPrefsService.AlertsTraderArrived.Value;
            alertsTradeRouteCompletedToggle.isOn = ClientPrefsService.AlertsTradeRouteCompleted.Value;
            alertsForceTradeRouteCompletedToggle.isOn = ClientPrefsService.AlertsForceTradeRouteCompleted.Value;
            alertsUnseenRelicsToggle.isOn = ClientPrefsService.AlertsUnseenRelics.Value;
            alertsUnstartedRelicsToggle.isOn = ClientPrefsService.AlertsUnstartedRelics.Value;
            alertsNoFirekeeperToggle.isOn = ClientPrefsService.AlertsNoFirekeeper.Value;
            alertsTimeSpentToggle.isOn = ClientPrefsService.AlertsTimeSpent.Value;
            alertsBlightToggle.isOn = ClientPrefsService.AlertsBlight.Value;
            alertsDeadlyHostilityToggle.isOn = ClientPrefsService.AlertsDeadlyHostility.Value;
            alertsUpcomingPaymentToggle.isOn = ClientPrefsService.AlertsUpcomingPayment.Value;
        }

        /// <summary>
        /// Same one-to-one pairing as the alerts, for the autopause toggles and their subscriptions
        /// in SetUpInputs.
        /// </summary>
        private void SetUpAutopauseValues()
        {
            drizzleAutopauseToggle.isOn = ClientPrefsService.DrizzleAutopause.Value;
            clearanceAutopauseToggle.isOn = ClientPrefsService.ClearanceAutopause.Value;
            stormAutopauseToggle.isOn = ClientPrefsService.StormAutopause.Value;
            regularGladeAutopauseToggle.isOn = ClientPrefsService.RegularGladeAutopause.Value;
            dangerousGladeAutopauseToggle.isOn = ClientPrefsService.DangerousGladeAutopause.Value;
            forbiddenGladeAutopauseToggle.isOn = ClientPrefsService.ForbiddenGladeAutopause.Value;
            traderArrivalAutopauseToggle.isOn = ClientPrefsService.TraderArrivalAutopause.Value;
            traderDepartureAutopauseToggle.isOn = ClientPrefsService.TraderDepartureAutopause.Value;
            newcomersAutopauseToggle.isOn = ClientPrefsService.NewcomersAutopause.Value;
        }

        /// <summary>
        /// Sets each volume slider's maxValue from Sounds before its value, so stored volumes up to
        /// those limits display without being clamped.
        /// </summary>
        private void SetUpSoundsValues()
        {
            masterVolumeSlider.maxValue = Sounds.maxMasterVolume;
            effectsVolumeSlider.maxValue = Sounds.maxEffectsVolume;
            musicVolumeSlider.maxValue = Sounds.maxMusicVolume;
            ambientVolumeSlider.maxValue = Sounds.maxAmbientVolume;
            introVolumeSlider.maxValue = Sounds.maxIntroVolume;

            masterVolumeSlider.value = ClientPrefsService.MasterVolume.Value;
            effectsVolumeSlider.value = ClientPrefsService.EffectsVolume.Value;
            musicVolumeSlider.value = ClientPrefsService.MusicVolume.Value;
            ambientVolumeSlider.value = ClientPrefsService.AmbientVolume.Value;
            introVolumeSlider.value = ClientPrefsService.IntroVolume.Value;
        }

        /// <summary>
        /// Array.IndexOf compares Resolution structs by value and returns -1 for a saved resolution
        /// that is not in the list. Mathf.Max turns that into 0, the first listed resolution.
        /// </summary>
        private int GetCurrentScreenResolution()
        {
            return Mathf.Max(0, Array.IndexOf(Screen.resolutions, ClientPrefsService.Resolution.Value));
        }

        /// <summary>
        /// Maps the stored level to its dropdown position: High 0, Medium 1, Low 2, Rec 3. Any
        /// other level shows as 0. Index 3 has an entry only when the debug list is in use.
        /// </summary>
        private int GetCurrentGraphicsLevel()
        {
            return ClientPrefsService.GraphicsLevel.Value switch
            {
                GraphicsLevel.High => 0,
                GraphicsLevel.Medium => 1,
                GraphicsLevel.Low => 2,
                GraphicsLevel.Rec => 3,
                _ => 0
            };
        }

        /// <summary>
        /// Inverse of GetCurrentGraphicsLevel. An index outside 0 to 3 falls back to High.
        /// </summary>
        private GraphicsLevel GetGraphicsLevelFromOption(int option)
        {
            return option switch
            {
                0 => GraphicsLevel.High,
                1 => GraphicsLevel.Medium,
                2 => GraphicsLevel.Low,
                3 => GraphicsLevel.Rec,
                _ => GraphicsLevel.High
            };
        }

        /// <summary>
        /// Delegates to TextsService. The dropdown entries are built in the order
        /// GetSupportedLanguages returns them, and that order has to match this index.
        /// </summary>
        private int GetCurrentLanguageIndex()
        {
            return TextsService.GetIndexOf(ClientPrefsService.Language.Value);
        }

        /// <summary>
        /// Builds every dropdown's option list once, from Initialize. Labels are resolved through
        /// GetText at that moment, and nothing here rebuilds them later.
        /// </summary>
        private void SetUpDropdowns()
        {
            // This is the same array that ResolutionPicked indexes later, so dropdown position and
            // resolution stay aligned while Screen.resolutions is unchanged.
            resolutionDropdown.options = Screen.resolutions
                .Select(r => new TMP_Dropdown.OptionData(ResolutionToString(r)))
                .ToList();

            screenModeDropdown.options = GetAllScreenModes()
                .Select(m => new TMP_Dropdown.OptionData(ScreenModeToString(m)))
                .ToList();

            // With IsDebugMode set, the list gains the Rec entry.
            graphicsDropdown.options = GetAllScreenGraphicsLevels()
                .Select(m => new TMP_Dropdown.OptionData(GraphicsLevelToString(m)))
                .ToList();

            // Labels come from GetDisplayTextFor, called once for each supported language code.
            languageDropdown.options = TextsService.GetSupportedLanguages()
                .Select(l => new TMP_Dropdown.OptionData(GetDisplayTextFor(l)))
                .ToList();

            // The vsync, camp mode and auto-payment lists are plain localized strings whose
            // positions are the stored integer values.
            vsyncDropdown.options = GetVsyncOptions()
                .Select(s => new TMP_Dropdown.OptionData(s))
                .ToList();

            defaultCampModeDropdown.options = GetAllCampModes()
                .Select(s => new TMP_Dropdown.OptionData(s))
                .ToList();

            defaultAutoPaymentDropdown.options = GetAllAutoPaymentTypes()
                .Select(s => new TMP_Dropdown.OptionData(s))
                .ToList();
        }

        /// <summary>
        /// Looks up the language config. Community translations get their communityText appended
        /// after the display name, separated by a space.
        /// </summary>
        private string GetDisplayTextFor(string code)
        {
            var lang = TextsService.GetLanguage(code);
            return lang.isCommunity
                ? $"{lang.displayName} {lang.communityText}"
                : lang.displayName;
        }

        /// <summary>
        /// Enum.GetValues returns the values sorted by magnitude. For FullScreenMode that gives
        /// ExclusiveFullScreen, FullScreenWindow, MaximizedWindow and Windowed at indices 0 to 3.
        /// </summary>
        private FullScreenMode[] GetAllScreenModes()
        {
            return Enum.GetValues(typeof(FullScreenMode))
                .OfType<FullScreenMode>()
                .ToArray();
        }

        /// <summary>
        /// Five entries. The chosen position, 0 to 4, is stored as DefaultCampMode without
        /// translation.
        /// </summary>
        private string[] GetAllCampModes()
        {
            return new[]
            {
                GetText("MenuUI_Options_CampMode_0"),
                GetText("MenuUI_Options_CampMode_1"),
                GetText("MenuUI_Options_CampMode_2"),
                GetText("MenuUI_Options_CampMode_3"),
                GetText("MenuUI_Options_CampMode_4")
            };
        }

        /// <summary>
        /// Position 0 is none, 1 is instant and 2 is end, and the position is stored as
        /// DefaultAutoPayment.
        /// </summary>
        private string[] GetAllAutoPaymentTypes()
        {
            return new[]
            {
                GetText("GameUI_PaymentsPopup_AutoType_None"),
                GetText("GameUI_PaymentsPopup_AutoType_Instant"),
                GetText("GameUI_PaymentsPopup_AutoType_End")
            };
        }

        /// <summary>
        /// Chooses the option list. Its order must match GetGraphicsLevelFromOption.
        /// </summary>
        private GraphicsLevel[] GetAllScreenGraphicsLevels()
        {
            return IsDebugMode ? GetDebugGraphicLevels() : GetRegularGraphicLevels();
        }

        private static GraphicsLevel[] GetRegularGraphicLevels()
        {
            return new[]
            {
                GraphicsLevel.High,
                GraphicsLevel.Medium,
                GraphicsLevel.Low
            };
        }

        private static GraphicsLevel[] GetDebugGraphicLevels()
        {
            return new[]
            {
                GraphicsLevel.High,
                GraphicsLevel.Medium,
                GraphicsLevel.Low,
                GraphicsLevel.Rec
            };
        }

        /// <summary>
        /// Three localized entries. Only position 0 keeps the max FPS slider visible.
        /// </summary>
        private string[] GetVsyncOptions()
        {
            return new[]
            {
                GetText("MenuUI_Options_VSync_0"),
                GetText("MenuUI_Options_VSync_1"),
                GetText("MenuUI_Options_VSync_2"),
            };
        }

        /// <summary>
        /// Example: a 1920 by 1080 mode at 60 Hz reads "1920 x 1080 (60Hz)".
        /// </summary>
        private string ResolutionToString(Resolution r)
        {
            return $"{r.width} x {r.height} ({r.refreshRate}Hz)";
        }

        /// <summary>
        /// Builds the text key from the enum name; for instance, FullScreenMode.Windowed gives the
        /// key ending in Windowed.
        /// </summary>
        private string ScreenModeToString(FullScreenMode mode)
        {
            return GetText($"MenuUI_Options_Video_ScreenMode_{mode}");
        }

        /// <summary>
        /// Same scheme using the GraphicsLevel name, such as a key ending in High.
        /// </summary>
        private string GraphicsLevelToString(GraphicsLevel level)
        {
            return GetText($"MenuUI_Options_Video_GraphicsLevel_{level}");
        }

        /// <summary>
        /// Runs in this order: persist, release space, deactivate, then notify the owner. The
        /// callback therefore sees saved preferences and an inactive popup.
        /// </summary>
        private void Close()
        {
            Save();
            ReleaseSpace();
            SetActive(false);
            onHide();
        }

        /// <summary>
        /// Writes both the client preferences and the building shortcuts. Also called straight
        /// after a confirmed language change.
        /// </summary>
        private void Save()
        {
            ClientPrefsService.Save();
            BuildingsShortcutsService.Save();
        }

        /// <summary>
        /// Button handlers cannot await, so this starts the async flow and discards its task with
        /// Forget.
        /// </summary>
        private void ResetPrefs()
        {
            ResetPrefsAsync().Forget();
        }

        /// <summary>
        /// Returns without changes when the player declines. On confirm, shortcuts and preferences
        /// are reset and SetValues copies the defaults into the widgets. Because subscriptions are
        /// live, each widget that changes writes the same default back. Nothing is saved here;
        /// Close does the saving.
        /// </summary>
        private async UniTaskVoid ResetPrefsAsync()
        {
            if (!await GetDecisionPopup().Show(
                    GetText("MenuUI_Reset_PopupHeader"),
                    GetText("MenuUI_Reset_PopupDesc")
                ))
            {
                return;
            }

            BuildingsShortcutsService.Reset();
            ClientPrefsService.Reset();
            // After the reset, GetCurrentLanguageIndex reflects the default language. A changed
            // language dropdown value therefore hits the early return in LanguageChanged, and no
            // language popup appears.
            SetValues();
        }


        /// <summary>
        /// Attached once, from Initialize. Both close buttons run the same Close path.
        /// </summary>
        private void SetUpButons()
        {
            closeButton.AddCallback(Close);
            resetButton.AddCallback(ResetPrefs);
            tutorialSkipButton.AddCallback(SkipTutorial);
            twitchCloseButton.AddCallback(Close);
        }

        /// <summary>
        /// Wires each widget to its preference, mostly with SetValueAndForceNotify, so listeners
        /// are notified even when the new value equals the old one. Every subscription is tied to
        /// this component with AddTo(this). Dropdowns go through handler methods because their
        /// integer index needs converting first.
        /// </summary>
        private void SetUpInputs()
        {
            // Volume
            masterVolumeSlider.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.MasterVolume.SetValueAndForceNotify)
                .AddTo(this);
            effectsVolumeSlider.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.EffectsVolume.SetValueAndForceNotify)
                .AddTo(this);
            musicVolumeSlider.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.MusicVolume.SetValueAndForceNotify)
                .AddTo(this);
            ambientVolumeSlider.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.AmbientVolume.SetValueAndForceNotify)
                .AddTo(this);
            introVolumeSlider.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.IntroVolume.SetValueAndForceNotify)
                .AddTo(this);

            // Control
            cameraMouseSensitivitySlider.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.CameraMouseSensitivity.SetValueAndForceNotify)
                .AddTo(this);
            cameraKeyboardSensitivitySlider.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.CameraKeyboardSensitivity.SetValueAndForceNotify)
                .AddTo(this);
            cameraRotationSensitivitySlider.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.CameraRotationSensitivity.SetValueAndForceNotify)
                .AddTo(this);

            // Video
            maxFPSSlider.OnValueChangedAsObservable()
                .Subscribe(f => ClientPrefsService.MaxFPS.SetValueAndForceNotify(f.RoundToInt()))
                .AddTo(this);
            // ResolutionPicked converts the index to a Resolution.
            resolutionDropdown.onValueChanged.AsObservable()
                .Subscribe(ResolutionPicked)
                .AddTo(this);
            screenModeDropdown.onValueChanged.AsObservable()
                .Subscribe(ScreenModeChanged)
                .AddTo(this);
            graphicsDropdown.onValueChanged.AsObservable()
                .Subscribe(GraphicsLevelChanged)
                .AddTo(this);
            // Language choices go through a confirmation popup instead of being stored at once.
            languageDropdown.onValueChanged.AsObservable()
                .Subscribe(LanguageChanged)
                .AddTo(this);
            // VSync changes also show or hide the max FPS row.
            vsyncDropdown.onValueChanged.AsObservable()
                .Subscribe(VSyncChanged)
                .AddTo(this);
            defaultCampModeDropdown.onValueChanged.AsObservable()
                .Subscribe(CampModeChanged)
                .AddTo(this);
            defaultAutoPaymentDropdown.onValueChanged.AsObservable()
                .Subscribe(AutoPaymentTypeChanged)
                .AddTo(this);
            // Also changes the UI size slider's bound; see SetAllowUnsupportedUISize.
            allowUnsupportedUISizeToggle.OnValueChangedAsObservable()
                .Subscribe(SetAllowUnsupportedUISize)
                .AddTo(this);
            fpsCounter.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.FPSCounter.SetValueAndForceNotify)
                .AddTo(this);
            textsSizeSlider.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.TextsSize.SetValueAndForceNotify)
                .AddTo(this);
            uiSizeSlider.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.UISize.SetValueAndForceNotify)
                .AddTo(this);
            uiScrollSensitivitySlider.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.UIScrollSensitivity.SetValueAndForceNotify)
                .AddTo(this);
            shadowsFadeDistanceSlider.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.ShadowsFadeDistance.SetValueAndForceNotify)
                .AddTo(this);
            complexEffectsToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.ComplexEffects.SetValueAndForceNotify)
                .AddTo(this);
            muteInBackgroundToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.MuteInBackground.SetValueAndForceNotify)
                .AddTo(this);
            lightningFlashesToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.LightningFlashes.SetValueAndForceNotify)
                .AddTo(this);
            screenFogToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.ScreenFog.SetValueAndForceNotify)
                .AddTo(this);
            motionBlurToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.MotionBlur.SetValueAndForceNotify)
                .AddTo(this);
            worldMapGridToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.WorldMapGrid.SetValueAndForceNotify)
                .AddTo(this);
            textboxAutoFocusToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.TextboxAutoFocus.SetValueAndForceNotify)
                .AddTo(this);

            // Gameplay
            autoTrackOrdersToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.AutoTrackOrders.SetValueAndForceNotify)
                .AddTo(this);
            autoCompleteTimedOrdersToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.AutoCompleteTimedOrders.SetValueAndForceNotify)
                .AddTo(this);
            autoCollectTradeRoutesToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.AutoCollectTradeRoutes.SetValueAndForceNotify)
                .AddTo(this);
            autoLoadLimitsToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.AutoLoadLimits.SetValueAndForceNotify)
                .AddTo(this);
            saveStoragesLimitsToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.SaveStoragesLimits.SetValueAndForceNotify)
                .AddTo(this);
            autoResetRecipesPopupToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.AutoResetRecipesPopup.SetValueAndForceNotify)
                .AddTo(this);
            rawFoodDefaultConsumptionPermitToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.RawFoodDefaultConsumptionPermit.SetValueAndForceNotify)
                .AddTo(this);
            complexNeedsDefaultConsumptionPermitToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.ComplexNeedsDefaultConsumptionPermit.SetValueAndForceNotify)
                .AddTo(this);
            allIngredientsByDefaultToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.AllIngredientsByDefault.SetValueAndForceNotify)
                .AddTo(this);
            noIngredientsByDefaultToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.NoIngredientsByDefault.SetValueAndForceNotify)
                .AddTo(this);

            // Disallow Ingredients By Default Options: only one should be picked at once
            allIngredientsByDefaultToggle.OnValueChangedAsObservable().
                Where(isOn => isOn && ClientPrefsService.NoIngredientsByDefault.Value).
                Subscribe(_ => noIngredientsByDefaultToggle.isOn = false).
                AddTo(this);
            // These two exclusion subscriptions are registered after the preference writers, so
            // they check the other option's stored value. Example: All is off and No is on, and
            // the player turns All on. AllIngredientsByDefault becomes true, the filter sees
            // NoIngredientsByDefault true and switches the No toggle off, which stores false. The
            // No exclusion then ignores that event because isOn is false.
            noIngredientsByDefaultToggle.OnValueChangedAsObservable().
                Where(isOn => isOn && ClientPrefsService.AllIngredientsByDefault.Value).
                Subscribe(_ => allIngredientsByDefaultToggle.isOn = false).
                AddTo(this);

            disableAllRecipesByDefaultToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.DisableAllRecipesByDefault.SetValueAndForceNotify)
                .AddTo(this);
            stopSacrificeAfterStormDefaultToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.StopSacrificeAfterStormDefault.SetValueAndForceNotify)
                .AddTo(this);
            ingredientsTooltipToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.IngredientsTooltipEnabled.SetValueAndForceNotify)
                .AddTo(this);
            racePanelShownByDefaultToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.RacePanelShownByDefault.SetValueAndForceNotify)
                .AddTo(this);
            idleFarmersIndicatorEnabledToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.IdleFarmersIndicatorEnabled.SetValueAndForceNotify)
                .AddTo(this);
            reverseBuildingRotationToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.ReverseBuildingRotation.SetValueAndForceNotify)
                .AddTo(this);
            movingRecipesEnabledToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.MovingRecipesEnabled.SetValueAndForceNotify)
                .AddTo(this);
            panCameraOutsideMainScreenToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.PanCameraOutsideMainScreen.SetValueAndForceNotify)
                .AddTo(this);
            cameraRotationInversionToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.CameraRotationInversion.SetValueAndForceNotify)
                .AddTo(this);
            cameraZoomInversionToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.CameraZoomInversion.SetValueAndForceNotify)
                .AddTo(this);
            cameraEdgeScrollingToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.CameraEdgeScrolling.SetValueAndForceNotify)
                .AddTo(this);
            perpendicularCameraToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.PerpendicularCamera.SetValueAndForceNotify)
                .AddTo(this);

            // Notifications - alerts
            alertsLowFuelToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.AlertsLowFuel.SetValueAndForceNotify)
                .AddTo(this);
            alertsNoDepositsToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.AlertsNoDeposits.SetValueAndForceNotify)
                .AddTo(this);
            alertsNoNaturalResourcesToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.AlertsNoNaturalResources.SetValueAndForceNotify)
                .AddTo(this);
            alertsNoFarmfieldsToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.AlertsNoFarmfields.SetValueAndForceNotify)
                .AddTo(this);
            alertsLowFireToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.AlertsLowFire.SetValueAndForceNotify)
                .AddTo(this);
            alertsLowFoodToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.AlertsLowFood.SetValueAndForceNotify)
                .AddTo(this);
            alertsStarvationToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.AlertsStarvation.SetValueAndForceNotify)
                .AddTo(this);
            alertsCompletedOrdersToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.AlertsCompletedOrders.SetValueAndForceNotify)
                .AddTo(this);
            alertsCompletedTimedOrdersToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.AlertsCompletedTimedOrders.SetValueAndForceNotify)
                .AddTo(this);
            alertsNewcomersToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.AlertsNewcomers.SetValueAndForceNotify)
                .AddTo(this);
            alertsSeasonRewardsToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.AlertsSeasonRewards.SetValueAndForceNotify)
                .AddTo(this);
            alertsLowResolveToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.AlertsLowResolve.SetValueAndForceNotify)
                .AddTo(this);
            alertsFireDownToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.AlertsFireDown.SetValueAndForceNotify)
                .AddTo(this);
            alertsVillagerLossToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.AlertsVillagerLoss.SetValueAndForceNotify)
                .AddTo(this);
            alertsBuildingLossToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.AlertsBuildingLoss.SetValueAndForceNotify)
                .AddTo(this);
            alertsTraderArrivedToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.AlertsTraderArrived.SetValueAndForceNotify)
                .AddTo(this);
            alertsTradeRouteCompletedToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.AlertsTradeRouteCompleted.SetValueAndForceNotify)
                .AddTo(this);
            alertsForceTradeRouteCompletedToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.AlertsForceTradeRouteCompleted.SetValueAndForceNotify)
                .AddTo(this);
            alertsUnseenRelicsToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.AlertsUnseenRelics.SetValueAndForceNotify)
                .AddTo(this);
            alertsUnstartedRelicsToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.AlertsUnstartedRelics.SetValueAndForceNotify)
                .AddTo(this);
            alertsNoFirekeeperToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.AlertsNoFirekeeper.SetValueAndForceNotify)
                .AddTo(this);
            alertsTimeSpentToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.AlertsTimeSpent.SetValueAndForceNotify)
                .AddTo(this);
            alertsBlightToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.AlertsBlight.SetValueAndForceNotify)
                .AddTo(this);
            alertsDeadlyHostilityToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.AlertsDeadlyHostility.SetValueAndForceNotify)
                .AddTo(this);
            alertsUpcomingPaymentToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.AlertsUpcomingPayment.SetValueAndForceNotify)
                .AddTo(this);

            // Notifications - autopause
            drizzleAutopauseToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.DrizzleAutopause.SetValueAndForceNotify)
                .AddTo(this);
            clearanceAutopauseToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.ClearanceAutopause.SetValueAndForceNotify)
                .AddTo(this);
            stormAutopauseToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.StormAutopause.SetValueAndForceNotify)
                .AddTo(this);
            regularGladeAutopauseToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.RegularGladeAutopause.SetValueAndForceNotify)
                .AddTo(this);
            dangerousGladeAutopauseToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.DangerousGladeAutopause.SetValueAndForceNotify)
                .AddTo(this);
            forbiddenGladeAutopauseToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.ForbiddenGladeAutopause.SetValueAndForceNotify)
                .AddTo(this);
            traderArrivalAutopauseToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.TraderArrivalAutopause.SetValueAndForceNotify)
                .AddTo(this);
            traderDepartureAutopauseToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.TraderDepartureAutopause.SetValueAndForceNotify)
                .AddTo(this);
            newcomersAutopauseToggle.OnValueChangedAsObservable()
                .Subscribe(ClientPrefsService.NewcomersAutopause.SetValueAndForceNotify)
                .AddTo(this);
        }

        /// <summary>
        /// Stores the flag, re-sends TextsSize with its own value so text size listeners recompute,
        /// then moves the UI size bound. Example with the defaults: UISize is 1.8 and the flag is
        /// turned off, so maxValue drops to 1.1. Unity's Slider clamps its value on that change and
        /// fires onValueChanged, so the UISize subscription stores 1.1.
        /// </summary>
        private void SetAllowUnsupportedUISize(bool isOn)
        {
            // Must come before GetMaxUISIze, which reads this preference rather than the toggle.
            ClientPrefsService.AllowUnsupportedUISize.SetValueAndForceNotify(isOn);
            ClientPrefsService.TextsSize.SetValueAndForceNotify(ClientPrefsService.TextsSize.Value);
            uiSizeSlider.maxValue = GetMaxUISIze();
        }

        /// <summary>
        /// Reads the stored flag, not the toggle, so callers must update the preference first.
        /// </summary>
        private float GetMaxUISIze()
        {
            return ClientPrefsService.AllowUnsupportedUISize.Value
                ? unsupportedMaxUISize
                : defaultMaxUISize;
        }

        /// <summary>
        /// option indexes the same Screen.resolutions array the dropdown was built from. The value
        /// is assigned with a plain set, not a forced notification.
        /// </summary>
        private void ResolutionPicked(int option)
        {
            ClientPrefsService.Resolution.Value = Screen.resolutions[option];
        }

        private void ScreenModeChanged(int option)
        {
            // Example: option 3 becomes FullScreenMode.Windowed.
            ClientPrefsService.ScreenMode.Value = (FullScreenMode)option;
        }

        private void GraphicsLevelChanged(int option)
        {
            ClientPrefsService.GraphicsLevel.Value = GetGraphicsLevelFromOption(option);
        }

        /// <summary>
        /// Stores the index and shows the max FPS row only for 0.
        /// </summary>
        private void VSyncChanged(int option)
        {
            ClientPrefsService.VSync.Value = option;
            RefreshMaxFPS(option);
        }

        /// <summary>
        /// The dropdown position is stored as it is.
        /// </summary>
        private void CampModeChanged(int option)
        {
            ClientPrefsService.DefaultCampMode.Value = option;
        }

        private void AutoPaymentTypeChanged(int option)
        {
            ClientPrefsService.DefaultAutoPayment.Value = option;
        }

        /// <summary>
        /// The row is visible only while vSync is 0. Any other VSync choice hides it through
        /// SetParentActive.
        /// </summary>
        private void RefreshMaxFPS(int vSync)
        {
            maxFPSSlider.SetParentActive(vSync == 0);
        }

        /// <summary>
        /// Ignores a pick of the already stored language. Besides skipping a pointless popup, this
        /// ends the chain when a declined popup or SetValues writes the current index back into the
        /// dropdown.
        /// </summary>
        private void LanguageChanged(int option)
        {
            if (option == GetCurrentLanguageIndex())
                return;

            // TextsService maps the dropdown position to a config, using the same order the
            // options were built in.
            TryToChangeLanguage(TextsService.GetLanguage(option)).Forget();
        }

        /// <summary>
        /// The popup's header and description differ for community translations. Declining restores
        /// the dropdown to the stored language. Accepting stores the new code and saves immediately
        /// instead of waiting for Close.
        /// </summary>
        private async UniTaskVoid TryToChangeLanguage(Model.Configs.LanguageConfig language)
        {
            if (!await GetDecisionPopup().Show(
                    GetText(GetLanguageChangePopupHeader(language)),
                    GetText(GetLanguageChangePopupDesc(language))))
            {
                // Setting the value fires LanguageChanged again, which returns at its equality
                // check.
                languageDropdown.value = GetCurrentLanguageIndex();
                return;
            }

            ClientPrefsService.Language.Value = language.code;
            Save();
        }

        /// <summary>
        /// Both key helpers pick the community-translation wording when isCommunity is set.
        /// </summary>
        private string GetLanguageChangePopupHeader(Model.Configs.LanguageConfig language)
        {
            return language.isCommunity
                ? "MenuUI_ChangeLanguage_CommunityTranslations_PopupHeader"
                : "MenuUI_ChangeLanguage_PopupHeader";
        }

        private string GetLanguageChangePopupDesc(Model.Configs.LanguageConfig language)
        {
            return language.isCommunity
                ? "MenuUI_ChangeLanguage_CommunityTranslations_PopupDesc"
                : "MenuUI_ChangeLanguage_PopupDesc";
        }

        private void SkipTutorial()
        {
            SkipTutorialAsync().Forget();
        }

        /// <summary>
        /// On confirm, the tutorial is skipped and the button hidden, so it cannot be pressed twice
        /// in this showing. The next Show sets the button's visibility again from its argument.
        /// </summary>
        private async UniTaskVoid SkipTutorialAsync()
        {
            if (!await GetDecisionPopup().Show(
                    GetText("MenuUI_SkipTutorial_PopupHeader"),
                    GetText("MenuUI_SkipTutorial_PopupDesc")
                ))
            {
                return;
            }

            TutorialService.SkipTutorial();
            SetUpTutorialSkip(false);
        }

        private void SetUpTutorialSkip(bool tutorialSkipEnabled)
        {
            tutorialSkipButton.SetActive(tutorialSkipEnabled);
        }

        /// <summary>
        /// Hides the complex effects row when the device reports no compute shader support. The
        /// stored preference is left as it is.
        /// </summary>
        private void SetUpComplexEffects()
        {
            complexEffectsToggle.SetParentActive(SystemInfo.supportsComputeShaders);
        }

        /// <summary>
        /// Hides the shared button row while Twitch options are enabled; twitchCloseButton stays
        /// reachable.
        /// </summary>
        private void OnTwitchOptionsEnabled()
        {
            buttonsContent.SetActive(false);
        }

        private void OnTwitchOptionsDisabled()
        {
            buttonsContent.SetActive(true);
        }

        /// <summary>
        /// Editor-time wiring that looks up each serialized reference by its path under the popup.
        /// Renaming or moving a child in the hierarchy means updating the matching string here.
        /// Several controls are found under a different section from the group their field sits in:
        /// panCameraOutsideMainScreenToggle and textboxAutoFocusToggle under ControlPath, and
        /// muteInBackgroundToggle under VolumePath.
        /// </summary>
        protected override void EditorSetUp()
        {
            base.EditorSetUp();

            // Volume
            this.EnsureComponent(masterVolumeSlider, out masterVolumeSlider, $"{VolumePath}/MasterVolume/Slider");
            this.EnsureComponent(effectsVolumeSlider, out effectsVolumeSlider, $"{VolumePath}/EffectsVolume/Slider");
            this.EnsureComponent(musicVolumeSlider, out musicVolumeSlider, $"{VolumePath}/MusicVolume/Slider");
            this.EnsureComponent(ambientVolumeSlider, out ambientVolumeSlider, $"{VolumePath}/AmbientVolume/Slider");
            this.EnsureComponent(introVolumeSlider, out introVolumeSlider, $"{VolumePath}/IntroVolume/Slider");

            // Control
            this.EnsureComponent(cameraMouseSensitivitySlider, out cameraMouseSensitivitySlider, $"{ControlPath}/CameraMouseSensitivity/Slider");
            this.EnsureComponent(cameraKeyboardSensitivitySlider, out cameraKeyboardSensitivitySlider, $"{ControlPath}/CameraKeyboardSensitivity/Slider");
            this.EnsureComponent(cameraRotationSensitivitySlider, out cameraRotationSensitivitySlider, $"{ControlPath}/CameraRotationSensitivity/Slider");
            this.EnsureComponent(cameraRotationInversionToggle, out cameraRotationInversionToggle, $"{ControlPath}/CameraRotationInversion/Toggle");
            this.EnsureComponent(cameraZoomInversionToggle, out cameraZoomInversionToggle, $"{ControlPath}/CameraZoomInversionToggle/Toggle");
            this.EnsureComponent(cameraEdgeScrollingToggle, out cameraEdgeScrollingToggle, $"{ControlPath}/CameraEdgeScrolling/Toggle");
            this.EnsureComponent(perpendicularCameraToggle, out perpendicularCameraToggle, $"{ControlPath}/PerpendicularCamera/Toggle");
            this.EnsureComponent(panCameraOutsideMainScreenToggle, out panCameraOutsideMainScreenToggle, $"{ControlPath}/PanCameraOutsideMainScreen/Toggle");
            this.EnsureComponent(textboxAutoFocusToggle, out textboxAutoFocusToggle, $"{ControlPath}/TextboxAutoFocus/Toggle");

            // Video
            this.EnsureComponent(gpuText, out gpuText, $"{VideoPath}/GPU/Value");
            this.EnsureComponent(resolutionDropdown, out resolutionDropdown, $"{VideoPath}/Resolution/Dropdown");
            this.EnsureComponent(screenModeDropdown, out screenModeDropdown, $"{VideoPath}/ScreenMode/Dropdown");
            this.EnsureComponent(graphicsDropdown, out graphicsDropdown, $"{VideoPath}/GraphicsLevel/Dropdown");
            this.EnsureComponent(languageDropdown, out languageDropdown, $"{VideoPath}/Language/Dropdown");
            this.EnsureComponent(vsyncDropdown, out vsyncDropdown, $"{VideoPath}/VSync/Dropdown");
            this.EnsureComponent(maxFPSSlider, out maxFPSSlider, $"{VideoPath}/MaxFPS/Slider");
            this.EnsureComponent(maxFPSCounter, out maxFPSCounter, $"{VideoPath}/MaxFPS/Slider/Counter");
            this.EnsureComponent(fpsCounter, out fpsCounter, $"{VideoPath}/FPSCounter/Toggle");
            this.EnsureComponent(allowUnsupportedUISizeToggle, out allowUnsupportedUISizeToggle, $"{VideoPath}/AllowUnsupportedUISize/Toggle");
            this.EnsureComponent(textsSizeSlider, out textsSizeSlider, $"{VideoPath}/TextsSize/Toggle");
            this.EnsureComponent(uiSizeSlider, out uiSizeSlider, $"{VideoPath}/UISize/Slider");
            this.EnsureComponent(uiScrollSensitivitySlider, out uiScrollSensitivitySlider, $"{VideoPath}/UIScrollSensitivity/Slider");
            this.EnsureComponent(shadowsFadeDistanceSlider, out shadowsFadeDistanceSlider, $"{VideoPath}/ShadowsFadeDistance/Slider");
            this.EnsureComponent(complexEffectsToggle, out complexEffectsToggle, $"{VideoPath}/ComplexEffects");
            this.EnsureComponent(muteInBackgroundToggle, out muteInBackgroundToggle, $"{VolumePath}/MuteInBackground/Toggle");
            this.EnsureComponent(lightningFlashesToggle, out lightningFlashesToggle, $"{VideoPath}/LightningFlashes/Toggle");
            this.EnsureComponent(screenFogToggle, out screenFogToggle, $"{VideoPath}/ScreenFog/Toggle");
            this.EnsureComponent(motionBlurToggle, out motionBlurToggle, $"{VideoPath}/MotionBlur/Toggle");
            this.EnsureComponent(worldMapGridToggle, out worldMapGridToggle, $"{VideoPath}/worldMapGrid/Toggle");

            // Gameplay
            this.EnsureComponent(defaultCampModeDropdown, out defaultCampModeDropdown, $"{GameplayPath}/DefaultCampMode/Dropdown");
            this.EnsureComponent(defaultAutoPaymentDropdown, out defaultAutoPaymentDropdown, $"{GameplayPath}/DefaultAutoPayment/Dropdown");
            this.EnsureComponent(autoTrackOrdersToggle, out autoTrackOrdersToggle, $"{GameplayPath}/AutoTrackOrders/Toggle");
            this.EnsureComponent(autoCompleteTimedOrdersToggle, out autoCompleteTimedOrdersToggle, $"{GameplayPath}/AutoCompleteTimedOrders/Toggle");
            this.EnsureComponent(autoCollectTradeRoutesToggle, out autoCollectTradeRoutesToggle, $"{GameplayPath}/AutoCollectTradeRoutes/Toggle");
            this.EnsureComponent(autoLoadLimitsToggle, out autoLoadLimitsToggle, $"{GameplayPath}/AutoLoadLimits/Toggle");
            this.EnsureComponent(saveStoragesLimitsToggle, out saveStoragesLimitsToggle, $"{GameplayPath}/SaveStoragesLimits/Toggle");
            this.EnsureComponent(autoResetRecipesPopupToggle, out autoResetRecipesPopupToggle, $"{GameplayPath}/AutoResetRecipesPopup/Toggle");
            this.EnsureComponent(rawFoodDefaultConsumptionPermitToggle, out rawFoodDefaultConsumptionPermitToggle, $"{GameplayPath}/RawFoodDefaultConsumptionPermit/Toggle");
            this.EnsureComponent(complexNeedsDefaultConsumptionPermitToggle, out complexNeedsDefaultConsumptionPermitToggle, $"{GameplayPath}/ComplexNeedsDefaultConsumptionPermit/Toggle");
            this.EnsureComponent(allIngredientsByDefaultToggle, out allIngredientsByDefaultToggle, $"{GameplayPath}/AllIngredientsByDefault/Toggle");
            this.EnsureComponent(noIngredientsByDefaultToggle, out noIngredientsByDefaultToggle, $"{GameplayPath}/NoIngredientsByDefault/Toggle");
            this.EnsureComponent(disableAllRecipesByDefaultToggle, out disableAllRecipesByDefaultToggle, $"{GameplayPath}/DisableAllRecipesByDefault/Toggle");
            this.EnsureComponent(stopSacrificeAfterStormDefaultToggle, out stopSacrificeAfterStormDefaultToggle, $"{GameplayPath}/StopSacrificeAfterStormDefault/Toggle");
            this.EnsureComponent(genderPicker, out genderPicker, $"{GameplayPath}/Gender");
            this.EnsureComponent(ingredientsTooltipToggle, out ingredientsTooltipToggle, $"{GameplayPath}/IngredientsTooltipToggle/Toggle");
            this.EnsureComponent(racePanelShownByDefaultToggle, out racePanelShownByDefaultToggle, $"{GameplayPath}/RacePanelShownByDefault/Toggle");
            this.EnsureComponent(idleFarmersIndicatorEnabledToggle, out idleFarmersIndicatorEnabledToggle, $"{GameplayPath}/IdleFarmersIndicatorEnabled/Toggle");
            this.EnsureComponent(reverseBuildingRotationToggle, out reverseBuildingRotationToggle, $"{GameplayPath}/ReverseBuildingRotation/Toggle");
            this.EnsureComponent(movingRecipesEnabledToggle, out movingRecipesEnabledToggle, $"{GameplayPath}/MovingRecipesEnabled/Toggle");

            // Notifications - alerts
            this.EnsureComponent(alertsLowFuelToggle, out alertsLowFuelToggle, $"{AlertsPath}/AlertsLowFuel/Toggle");
            this.EnsureComponent(alertsNoDepositsToggle, out alertsNoDepositsToggle, $"{AlertsPath}/AlertsNoDeposits/Toggle");
            this.EnsureComponent(alertsNoNaturalResourcesToggle, out alertsNoNaturalResourcesToggle, $"{AlertsPath}/AlertsNoNaturalResources/Toggle");
            this.EnsureComponent(alertsNoFarmfieldsToggle, out alertsNoFarmfieldsToggle, $"{AlertsPath}/AlertsNoFarmfields/Toggle");
            this.EnsureComponent(alertsLowFireToggle, out alertsLowFireToggle, $"{AlertsPath}/AlertsLowFire/Toggle");
            this.EnsureComponent(alertsLowFoodToggle, out alertsLowFoodToggle, $"{AlertsPath}/AlertsLowFood/Toggle");
            this.EnsureComponent(alertsStarvationToggle, out alertsStarvationToggle, $"{AlertsPath}/AlertsStarvation/Toggle");
            this.EnsureComponent(alertsCompletedOrdersToggle, out alertsCompletedOrdersToggle, $"{AlertsPath}/AlertsCompletedOrders/Toggle");
            this.EnsureComponent(alertsCompletedTimedOrdersToggle, out alertsCompletedTimedOrdersToggle, $"{AlertsPath}/AlertsCompletedTimedOrders/Toggle");
            this.EnsureComponent(alertsNewcomersToggle, out alertsNewcomersToggle, $"{AlertsPath}/AlertsNewcomers/Toggle");
            this.EnsureComponent(alertsSeasonRewardsToggle, out alertsSeasonRewardsToggle, $"{AlertsPath}/AlertsSeasonRewards/Toggle");
            this.EnsureComponent(alertsLowResolveToggle, out alertsLowResolveToggle, $"{AlertsPath}/AlertsLowResolve/Toggle");
            this.EnsureComponent(alertsFireDownToggle, out alertsFireDownToggle, $"{AlertsPath}/AlertsFireDown/Toggle");
            this.EnsureComponent(alertsVillagerLossToggle, out alertsVillagerLossToggle, $"{AlertsPath}/AlertsVillagerLoss/Toggle");
            this.EnsureComponent(alertsBuildingLossToggle, out alertsBuildingLossToggle, $"{AlertsPath}/AlertsBuildingLoss/Toggle");
            this.EnsureComponent(alertsTraderArrivedToggle, out alertsTraderArrivedToggle, $"{AlertsPath}/AlertsTraderArrived/Toggle");
            this.EnsureComponent(alertsTradeRouteCompletedToggle, out alertsTradeRouteCompletedToggle, $"{AlertsPath}/AlertsTradeRouteCompleted/Toggle");
            this.EnsureComponent(alertsForceTradeRouteCompletedToggle, out alertsForceTradeRouteCompletedToggle, $"{AlertsPath}/AlertsForceTradeRouteCompleted/Toggle");
            this.EnsureComponent(alertsUnseenRelicsToggle, out alertsUnseenRelicsToggle, $"{AlertsPath}/AlertsUnseenRelics/Toggle");
            this.EnsureComponent(alertsUnstartedRelicsToggle, out alertsUnstartedRelicsToggle, $"{AlertsPath}/AlertsUnstartedRelics/Toggle");
            this.EnsureComponent(alertsNoFirekeeperToggle, out alertsNoFirekeeperToggle, $"{AlertsPath}/AlertsNoFirekeeper/Toggle");
            this.EnsureComponent(alertsBlightToggle, out alertsBlightToggle, $"{AlertsPath}/AlertsBlight/Toggle");
            this.EnsureComponent(alertsDeadlyHostilityToggle, out alertsDeadlyHostilityToggle, $"{AlertsPath}/AlertsDeadlyHostility/Toggle");
            this.EnsureComponent(alertsTimeSpentToggle, out alertsTimeSpentToggle, $"{AlertsPath}/AlertsTimeSpent/Toggle");
            this.EnsureComponent(alertsUpcomingPaymentToggle, out alertsUpcomingPaymentToggle, $"{AlertsPath}/AlertsUpcomingPayment/Toggle");

            // Notifications - autopause
            this.EnsureComponent(drizzleAutopauseToggle, out drizzleAutopauseToggle, $"{AutopausePath}/DrizzleAutopause/Toggle");
            this.EnsureComponent(clearanceAutopauseToggle, out clearanceAutopauseToggle, $"{AutopausePath}/ClearanceAutopause/Toggle");
            this.EnsureComponent(stormAutopauseToggle, out stormAutopauseToggle, $"{AutopausePath}/StormAutopause/Toggle");
            this.EnsureComponent(regularGladeAutopauseToggle, out regularGladeAutopauseToggle, $"{AutopausePath}/RegularGladeAutopause/Toggle");
            this.EnsureComponent(dangerousGladeAutopauseToggle, out dangerousGladeAutopauseToggle, $"{AutopausePath}/DangerousGladeAutopause/Toggle");
            this.EnsureComponent(forbiddenGladeAutopauseToggle, out forbiddenGladeAutopauseToggle, $"{AutopausePath}/ForbiddenGladeAutopause/Toggle");
            this.EnsureComponent(traderArrivalAutopauseToggle, out traderArrivalAutopauseToggle, $"{AutopausePath}/TraderArrivalAutopause/Toggle");
            this.EnsureComponent(traderDepartureAutopauseToggle, out traderDepartureAutopauseToggle, $"{AutopausePath}/TraderDepartureAutopause/Toggle");
            this.EnsureComponent(newcomersAutopauseToggle, out newcomersAutopauseToggle, $"{AutopausePath}/NewcomersAutopause/Toggle");

            // Shared
            this.EnsureComponent(twitchCloseButton, out twitchCloseButton, "Content/TwitchContent/Buttons/Close");
            EnsureComponent(buttonsContent, out buttonsContent, "Content/SharedContent");
            this.EnsureComponent(closeButton, out closeButton, "Content/SharedContent/Close");
            this.EnsureComponent(resetButton, out resetButton, "Content/SharedContent/Reset");
            this.EnsureComponent(tutorialSkipButton, out tutorialSkipButton, "Content/SharedContent/SkipTut");
            // The fuel slot list and layouts are gathered through EnsureArray, without a path.
            this.EnsureArray(allowedFuelsSlots, out allowedFuelsSlots);
            this.EnsureArray(layouts, out layouts);

            // Leaves the popup inactive after setup, so it appears only through Show.
            SetActive(false);
        }

        /// <summary>
        /// Root paths for the EditorSetUp lookups. Video, control and volume share the general
        /// scroll view, alerts has its own, and gameplay and autopause share another.
        /// </summary>
        private string VideoPath => "Content/GeneralContent/Scroll View/Viewport/Content/VideoSection";
        private string ControlPath => "Content/GeneralContent/Scroll View/Viewport/Content/ControlSection";
        private string VolumePath => "Content/GeneralContent/Scroll View/Viewport/Content/VolumeSection";
        private string AlertsPath => "Content/AlertsContent/Scroll View/Viewport/Content/AlertsSection";
        private string GameplayPath => "Content/GameplayContent/Scroll View/Viewport/Content/GameplaySection";
        private string AutopausePath => "Content/GameplayContent/Scroll View/Viewport/Content/AutopauseSection";
    }
}
