/*
 * Serves as the world map's shared event hub. It holds no logic, only UniRx subjects and one
 * reactive property that other services and views push to and subscribe on. A subject passes each
 * value only to those subscribed at that moment, while PickedCaravan keeps its latest value for
 * anyone who reads it or subscribes later. Popup and panel requests, field clicks, cycle-end
 * phases and debug triggers all pass through here, so the code raising an event and the code
 * reacting to it do not need to reference each other.
 */
using Rendania.Model;
using Rendania.Model.Meta;
using Rendania.Model.State;
using Rendania.WorldMap;
using Rendania.WorldMap.Controllers;
using Rendania.WorldMap.UI.ModifierPick;
using UniRx;
using UnityEngine;

namespace Rendania.Services.World
{
    public class WorldBlackboardService : Service, IWorldBlackboardService
    {
        /// <summary>
        /// A UniRx ReactiveProperty hands its current value to each new subscriber and does not
        /// notify again when the same value is set twice.
        /// </summary>
        public ReactiveProperty<EmbarkCaravanState> PickedCaravan { get; } = new ReactiveProperty<EmbarkCaravanState>();

        /// <summary>
        /// Pointer and click events carry positions as integer vectors, whereas the WorldField
        /// subjects below carry the field object itself.
        /// </summary>
        public Subject<Vector3Int> OnPointerMovedOnField { get; } = new Subject<Vector3Int>();
        public Subject<Vector3Int> OnFieldClicked { get; } = new Subject<Vector3Int>();

        public Subject<WorldField> OnPlayableFieldClicked { get; } = new Subject<WorldField>();
        public Subject<WorldField> OnCapitalFieldClicked { get; } = new Subject<WorldField>();
        public Subject<WorldField> OnEventFieldClicked { get; } = new Subject<WorldField>();

        public Subject<WorldField> OnEmbark { get; } = new Subject<WorldField>();

        public Subject<WorldField> OnFieldPreviewShown { get; } = new Subject<WorldField>();
        public Subject<WorldField> OnFieldPreviewClosed { get; } = new Subject<WorldField>();

        public Subject<Unit> OnWorldEnabled { get; } = new Subject<Unit>();

        public Subject<Unit> OnCapitalEnabled { get; } = new Subject<Unit>();

        public Subject<Unit> OnCapitalClosed { get; } = new Subject<Unit>();

        public Subject<Unit> CycleEndPopupRequested { get; } = new Subject<Unit>();

        /// <summary>
        /// Subscribers filter for the phase they need; the cycle effects and calendar services both
        /// reset their state on MapGenerationRequested.
        /// </summary>
        public Subject<CycleEndPhase> OnCycleEndPhase { get; } = new Subject<CycleEndPhase>();
        public Subject<Unit> ModifiersRewardsPopupRequested { get; } = new Subject<Unit>();

        public Subject<bool> CapitalUpgradePanelRequested { get; } = new Subject<bool>();
        public Subject<Unit> CapitalUpgradePanelClosed { get; } = new Subject<Unit>();
        public Subject<Unit> CycleEndPopupClosed { get; } = new Subject<Unit>();
        public Subject<bool> DailyChallengePopupRequested { get; } = new Subject<bool>();
        public Subject<bool> CustomGamePopupRequested { get; } = new Subject<bool>();
        public Subject<ModifierPickRequest> ModifierPickPopupRequested { get; } = new Subject<ModifierPickRequest>();
        public Subject<WorldEvent> WorldEventPopupRequested { get; } = new Subject<WorldEvent>();
        public Subject<WorldEventState> WorldEventRemovalRequested { get; } = new Subject<WorldEventState>();
        public Subject<CapitalUpgradePreviewRequest> CapitalUpgradPreviewRequested { get; } = new Subject<CapitalUpgradePreviewRequest>();
        public Subject<CapitalUpgradeModel> CapitalUpgradeRequested { get; } = new Subject<CapitalUpgradeModel>();
        public Subject<CapitalUpgradeModel> CapitalUpgradeUnlocked { get; } = new Subject<CapitalUpgradeModel>();
        public Subject<Unit> HomePopupRequested { get; } = new Subject<Unit>();
        public Subject<Unit> HomePopupCloseRequested { get; } = new Subject<Unit>();
        public Subject<Unit> GenderPickPopupRequested { get; } = new Subject<Unit>();
        public Subject<WorldCityState> OnNewCity { get; } = new Subject<WorldCityState>();
        public Subject<Unit> OnWorldMenuRequested { get; } = new Subject<Unit>();
        /// <summary>
        /// Raised by ChangeCycleYears; the cycle perks service re-checks perk durations each time
        /// it fires.
        /// </summary>
        public Subject<Unit> OnWorldCalendarChanged { get; } = new Subject<Unit>();
        public Subject<CycleEffectModel> OnModifierRewardPicked { get; } = new Subject<CycleEffectModel>();
        public Subject<int> OnSealFragmentsAmountChanged { get; } = new Subject<int>();
        public Subject<ModifierSpawnRequest> OnModifierSpawnRequeted { get; } = new Subject<ModifierSpawnRequest>();
        public Subject<Unit> OnTutorialsHUDShown { get; } = new Subject<Unit>();
        public Subject<Unit> OnTutorialsHUDHidden { get; } = new Subject<Unit>();
        public Subject<bool> OnIronmanResultPopupRequested { get; } = new Subject<bool>();
        /// <summary>
        /// The calendar service marks the ironman run as forfeited when this fires, then checks for
        /// a result.
        /// </summary>
        public Subject<Unit> OnIronmanForfeitRequested { get; } = new Subject<Unit>();
        public Subject<CapitalUpgradeModel> OnIronmanUpgradeSlotPicked { get; } = new Subject<CapitalUpgradeModel>();

        public Subject<Unit> EventsDebugRespawnRequested { get; } = new Subject<Unit>();
        public Subject<Unit> MapDebugRefreshRequested { get; } = new Subject<Unit>();
    }
}
