/*
 * An IService holding the player's preferences. The common block covers volumes, camera, UI size,
 * graphics and display, the session block covers gameplay defaults, alerts and autopause, and the
 * input block covers mouse buttons. Each preference is a UniRx ReactiveProperty, so a UI binds to
 * it and game systems react to changes directly. Save and Reset act on the whole set, and
 * OnPrefsReset is the subject that signals a reset.
 */
using System.Collections.Generic;
using Rendania.Model.Options;
using UniRx;
using UnityEngine;

namespace Rendania.Services
{
  public interface IClientPrefsService : IService
  {
    //common
    Subject<Unit> OnPrefsReset { get; }
    /// <summary>
    /// Reading Value gives the current setting, and assigning a different value notifies
    /// subscribers. A new subscriber receives the current value first, so no separate initial read
    /// is needed.
    /// </summary>
    ReactiveProperty<float> MasterVolume { get; }
    ReactiveProperty<float> MusicVolume { get; }
    ReactiveProperty<float> AmbientVolume { get; }
    ReactiveProperty<float> EffectsVolume { get; }
    ReactiveProperty<float> IntroVolume { get; }
    ReactiveProperty<float> CameraMouseSensitivity { get; }
    ReactiveProperty<float> CameraKeyboardSensitivity { get; }
    ReactiveProperty<float> CameraRotationSensitivity { get; }
    ReactiveProperty<bool> CameraRotationInversion { get; }
    ReactiveProperty<bool> CameraZoomInversion { get; }
    ReactiveProperty<bool> CameraEdgeScrolling { get; }
    ReactiveProperty<bool> PerpendicularCamera { get; }
    ReactiveProperty<bool> AllowUnsupportedUISize { get; }
    ReactiveProperty<float> TextsSize { get; }
    ReactiveProperty<float> UISize { get; }
    ReactiveProperty<float> UIScrollSensitivity { get; }
    ReactiveProperty<float> ShadowsFadeDistance { get; }
    ReactiveProperty<bool> ComplexEffects { get; }
    ReactiveProperty<bool> MuteInBackground { get; }
    ReactiveProperty<bool> LightningFlashes { get; }
    ReactiveProperty<bool> ScreenFog { get; }
    ReactiveProperty<bool> MotionBlur { get; }
    ReactiveProperty<bool> WorldMapGrid { get; }
    ReactiveProperty<bool> IngredientsTooltipEnabled { get; }
    ReactiveProperty<bool> RacePanelShownByDefault { get; }
    ReactiveProperty<bool> IdleFarmersIndicatorEnabled { get; }
    ReactiveProperty<bool> ReverseBuildingRotation { get; }
    ReactiveProperty<bool> MovingRecipesEnabled { get; }
    /// <summary>
    /// VSync and MaxFPS are ints, so the type sets no bound on their range.
    /// </summary>
    ReactiveProperty<int> VSync { get; }
    ReactiveProperty<int> MaxFPS { get; }
    ReactiveProperty<bool> FPSCounter { get; }
    /// <summary>
    /// Resolution and FullScreenMode are UnityEngine types, so these hold engine values directly.
    /// </summary>
    ReactiveProperty<Resolution> Resolution { get; }
    ReactiveProperty<FullScreenMode> ScreenMode { get; }
    ReactiveProperty<GraphicsLevel> GraphicsLevel { get; }
    
    //session
    ReactiveProperty<bool> TutorialEnabled { get; }
    ReactiveProperty<bool> PanCameraOutsideMainScreen { get; }
    ReactiveProperty<bool> AutoTrackOrders { get; }
    ReactiveProperty<bool> AutoCompleteTimedOrders { get; }
    ReactiveProperty<bool> AutoCollectTradeRoutes { get; }
    ReactiveProperty<bool> AutoLoadLimits { get; }
    ReactiveProperty<bool> SaveStoragesLimits { get; }
    ReactiveProperty<bool> AutoResetRecipesPopup { get; }
    /// <summary>
    /// DefaultCampMode and DefaultAutoPayment are plain ints rather than enums, so the type does
    /// not limit which numbers they take.
    /// </summary>
    ReactiveProperty<int> DefaultCampMode { get; }
    ReactiveProperty<int> DefaultAutoPayment { get; }
    ReactiveProperty<bool> RawFoodDefaultConsumptionPermit { get; }
    ReactiveProperty<bool> ComplexNeedsDefaultConsumptionPermit { get; }
    ReactiveProperty<bool> AllIngredientsByDefault { get; }
    ReactiveProperty<bool> NoIngredientsByDefault { get; }
    ReactiveProperty<bool> DisableAllRecipesByDefault { get; }
    ReactiveProperty<bool> StopSacrificeAfterStormDefault { get; }
    ReactiveProperty<bool> TextboxAutoFocus { get; }
    /// <summary>
    /// Language is held as a string rather than an enum.
    /// </summary>
    ReactiveProperty<string> Language { get; }
    /// <summary>
    /// Each alert and autopause switch is its own bool property. A new kind means a new property
    /// here and in every class that implements this interface.
    /// </summary>
    ReactiveProperty<bool> AlertsLowFuel { get; }
    ReactiveProperty<bool> AlertsNoDeposits { get; }
    ReactiveProperty<bool> AlertsNoNaturalResources { get; }
    ReactiveProperty<bool> AlertsNoFarmfields { get; }
    ReactiveProperty<bool> AlertsLowFire { get; }
    ReactiveProperty<bool> AlertsLowFood { get; }
    ReactiveProperty<bool> AlertsStarvation { get; }
    ReactiveProperty<bool> AlertsCompletedOrders { get; }
    ReactiveProperty<bool> AlertsCompletedTimedOrders { get; }
    ReactiveProperty<bool> AlertsNewcomers { get; }
    ReactiveProperty<bool> AlertsSeasonRewards { get; }
    ReactiveProperty<bool> AlertsLowResolve { get; }
    ReactiveProperty<bool> AlertsFireDown { get; }
    ReactiveProperty<bool> AlertsVillagerLoss { get; }
    ReactiveProperty<bool> AlertsBuildingLoss { get; }
    ReactiveProperty<bool> AlertsTraderArrived { get; }
    ReactiveProperty<bool> AlertsTradeRouteCompleted { get; }
    ReactiveProperty<bool> AlertsForceTradeRouteCompleted { get; }
    ReactiveProperty<bool> AlertsUnseenRelics { get; }
    ReactiveProperty<bool> AlertsUnstartedRelics { get; }
    ReactiveProperty<bool> AlertsNoFirekeeper { get; }
    ReactiveProperty<bool> AlertsTimeSpent { get; }
    ReactiveProperty<bool> AlertsBlight { get; }
    ReactiveProperty<bool> AlertsDeadlyHostility { get; }
    ReactiveProperty<bool> AlertsUpcomingPayment { get; }
    ReactiveProperty<bool> DrizzleAutopause { get; }
    ReactiveProperty<bool> ClearanceAutopause { get; }
    ReactiveProperty<bool> StormAutopause { get; }
    ReactiveProperty<bool> RegularGladeAutopause { get; }
    ReactiveProperty<bool> DangerousGladeAutopause { get; }
    ReactiveProperty<bool> ForbiddenGladeAutopause { get; }
    ReactiveProperty<bool> TraderArrivalAutopause { get; }
    ReactiveProperty<bool> TraderDepartureAutopause { get; }
    ReactiveProperty<bool> NewcomersAutopause { get; }

    //input
    ReactiveProperty<int> PickMouseButton { get; }
    /// <summary>
    /// Mouse buttons are stored as int indices, like PickMouseButton above.
    /// </summary>
    ReactiveProperty<int> CameraMovementMouseButton { get; }
    ReactiveProperty<int> CameraRotationMouseButton { get; }
    ReactiveProperty<int> CancelMouseButton { get; }

    //session hiddens
    List<string> FuelAllowedByDefault { get; }
    
    /// <summary>
    /// FuelAllowedByDefault, just above, is a plain List and not reactive, so editing it notifies
    /// no subscriber. Save and Reset act on every preference at once.
    /// </summary>
    void Save();
    void Reset();
  }
}
