/*
 * World-map event hub contract. Nearly every member is a UniRx Subject that one side pushes to and
 * others subscribe to, covering pointer moves and clicks on fields, world and capital screens
 * opening and closing, and cycle end. Other subjects request popups for modifiers, events, capital
 * upgrades, daily challenges and custom games, along with ironman results and debug refreshes.
 * PickedCaravan is the only ReactiveProperty, so its current value can be read at any time,
 * whereas a subject delivers only to current subscribers.
 */
using Rendania.Model.Meta;
using Rendania.Model.State;
using Rendania.WorldMap;
using Rendania.WorldMap.Controllers;
using UniRx;
using UnityEngine;
using WorldEvent = Rendania.WorldMap.Controllers.WorldEvent;

namespace Rendania.Services.World {
  public interface IWorldBlackboardService : IService {
    /// <summary>
    /// The caravan that player has picked to take part int the expedition
    /// </summary>
    ReactiveProperty<EmbarkCaravanState> PickedCaravan { get; }
    /// <summary>
    /// The pointer-move and plain click streams carry a Vector3Int grid position, while the
    /// playable, capital and event click streams carry the WorldField object.
    /// </summary>
    Subject<Vector3Int> OnPointerMovedOnField { get; }
    Subject<Vector3Int> OnFieldClicked { get; }
    Subject<WorldField> OnPlayableFieldClicked { get; }
    Subject<WorldField> OnCapitalFieldClicked { get; }
    Subject<WorldField> OnEventFieldClicked { get; }
    Subject<WorldField> OnEmbark { get; }
    Subject<WorldField> OnFieldPreviewShown { get; }
    Subject<WorldField> OnFieldPreviewClosed { get; }
    Subject<Unit> OnWorldEnabled { get; }
    Subject<Unit> OnCapitalEnabled { get; }
    Subject<Unit> OnCapitalClosed { get; }
    Subject<Unit> CycleEndPopupRequested { get; }
    Subject<CycleEndPhase> OnCycleEndPhase { get; }
    Subject<Unit> ModifiersRewardsPopupRequested { get; }
    
    /// <summary>
    /// Bool = isEmbark
    /// </summary>
    Subject<bool> CapitalUpgradePanelRequested { get; }
    Subject<Unit> CapitalUpgradePanelClosed { get; }
    Subject<Unit> CycleEndPopupClosed { get; }
    /// <summary>
    /// Bool = isEmbark
    /// </summary>
    Subject<bool> DailyChallengePopupRequested { get; }    
    /// <summary>
    /// Bool = isEmbark
    /// </summary>
    Subject<bool> CustomGamePopupRequested { get; }
    Subject<global::Rendania.WorldMap.UI.ModifierPick.ModifierPickRequest> ModifierPickPopupRequested { get; }
    Subject<global::Rendania.WorldMap.Controllers.WorldEvent> WorldEventPopupRequested { get; }
    Subject<WorldEventState> WorldEventRemovalRequested { get; }
    Subject<CapitalUpgradePreviewRequest> CapitalUpgradPreviewRequested { get; }
    Subject<CapitalUpgradeModel> CapitalUpgradeRequested { get; }
    Subject<CapitalUpgradeModel> CapitalUpgradeUnlocked { get; }
    Subject<Unit> HomePopupRequested { get; }
    Subject<Unit> HomePopupCloseRequested { get; }
    Subject<Unit> GenderPickPopupRequested { get; }    
    Subject<WorldCityState> OnNewCity { get; }    
    Subject<Unit> OnWorldMenuRequested { get; }
    Subject<Unit> OnWorldCalendarChanged { get; }
    Subject<CycleEffectModel> OnModifierRewardPicked { get; }
    Subject<int> OnSealFragmentsAmountChanged { get; }
    Subject<ModifierSpawnRequest> OnModifierSpawnRequeted { get; }
    Subject<Unit> OnTutorialsHUDShown { get; }
    Subject<Unit> OnTutorialsHUDHidden { get; }
    /// <summary>
    /// The ironman streams carry a bool result popup request, a forfeit request and a picked
    /// upgrade slot.
    /// </summary>
    Subject<bool> OnIronmanResultPopupRequested { get; }
    Subject<Unit> OnIronmanForfeitRequested { get; }
    Subject<CapitalUpgradeModel> OnIronmanUpgradeSlotPicked { get; }
    Subject<Unit> EventsDebugRespawnRequested { get; }
    Subject<Unit> MapDebugRefreshRequested { get; }
  }
}
