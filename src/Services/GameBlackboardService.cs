/*
 * Acts as a shared event hub with no logic of its own: it only holds observable streams that
 * services and views publish to and subscribe to, instead of referencing each other directly.
 * Every stream is created with the service and exposed through a getter-only property, so the
 * instance a subscriber receives never changes. Subject properties push a value only to observers
 * subscribed at that moment. ReactiveProperty properties also keep the last value set, readable
 * through Value. Unit is the payload wherever there is nothing to pass.
 */
using Rendania.Buildings;
using Rendania.Controller.Buildings;
using Rendania.MapObjects;
using Rendania.Model;
using Rendania.Model.Effects;
using Rendania.Model.Effects.Events;
using Rendania.Model.State;
using Rendania.Model.Orders;
using Rendania.View;
using Rendania.View.Popups.Recipes;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace Rendania.Services
{
    public class GameBlackboardService : GameService, IGameBlackboardService
    {
        /// <summary>
        /// Shared objects such as the fog and cloud materials are kept as ReactiveProperty, so a
        /// late reader can still get the value last assigned.
        /// </summary>
        public ReactiveProperty<IHookedEffectsPreviewProvider> HookedEffectsPreviewProvider { get; } = new();
        public ReactiveProperty<Material> GladesFogMaterial { get; } = new();
        public ReactiveProperty<Material> DeepForestFogMaterial { get; } = new();
        public ReactiveProperty<Material> CloudsMaterial { get; } = new();

        /// <summary>
        /// Added and removed goods are separate subjects with the same Good payload, so a listener
        /// interested in both must subscribe to each.
        /// </summary>
        public Subject<Good> GoodAdded { get; } = new();
        public Subject<Good> GoodRemoved { get; } = new();

        /// <summary>
        /// Panel open and close events carry the panel's System.Type rather than an instance.
        /// </summary>
        public Subject<Type> PreviewPanelOpened { get; } = new();
        public Subject<Type> PreviewPanelClosed { get; } = new();

        public Subject<RaceModel> RacePanelOpened { get; } = new();

        public Subject<ProfessionModel> WorkerAssigned { get; } = new();
        public Subject<ProfessionModel> WorkerUnassigned { get; } = new();

        /// <summary>
        /// Placement has three outcomes, started, placed or canceled, each with its own stream. A
        /// listener tracking a placement in progress needs both end streams to know when it stops.
        /// </summary>
        public Subject<Building> BuildingPlacingStarted { get; } = new();
        public Subject<Building> BuildingPlaced { get; } = new();
        public Subject<Building> BuildingPlacingCanceled { get; } = new();
        public Subject<Building> BuildingFinished { get; } = new();
        public Subject<BuildingModel> BuildingsUpgraded { get; } = new();
        public Subject<BlightCyst> OnBlightCystSpawned { get; } = new();
        public Subject<BlightCyst> OnBlightCystRemoved { get; } = new();
        public Subject<BlightCyst> OnBlightCystBurned { get; } = new();

        public Subject<Workshop> OnWaterUsed { get; } = new();

        public Subject<Road> RoadFinished { get; } = new();
        public Subject<Road> RoadRemoved { get; } = new();

        public Subject<Decoration> DecorationFinished { get; } = new();
        public Subject<Decoration> DecorationRemoved { get; } = new();

        public Subject<House> HouseFinished { get; } = new();
        public Subject<House> HouseRemoved { get; } = new();

        public Subject<Hearth> HearthRemoved { get; } = new();
        public Subject<Hearth> OnHearthCorrupted { get; } = new();

        public Subject<Storage> StorageFinished { get; } = new();

        public Subject<TradingPost> TradingPostFinished { get; } = new();
        public Subject<TradingPost> TradingPostRemoved { get; } = new();

        public Subject<Altar> AltarFinished { get; } = new();
        public Subject<Altar> AltarRemoved { get; } = new();

        /// <summary>
        /// Finished and unfinished removals are separate streams of the same Building type;
        /// subscribing to one does not deliver events from the other.
        /// </summary>
        public Subject<Building> FinishedBuildingRemoved { get; } = new();
        public Subject<Building> UnfinishedBuildingRemoved { get; } = new();

        public Subject<Building> BuildingMoveStarted { get; } = new();
        public Subject<Building> BuildingMoveFinished { get; } = new();
        public Subject<Building> BuildingMoveCanceled { get; } = new();
        /// <summary>
        /// These Copy streams carry the same payload as the three move streams above but are
        /// distinct Subject instances. Events on one set do not reach subscribers of the other.
        /// </summary>
        public Subject<Building> BuildingMoveStartedCopy { get; } = new();
        public Subject<Building> BuildingMoveFinishedCopy { get; } = new();
        public Subject<Building> BuildingMoveCanceledCopy { get; } = new();

        /// <summary>
        /// Category requested, shown and hidden are three separate streams over the same
        /// BuildingCategoryModel payload.
        /// </summary>
        public Subject<BuildingModel> BuildingConstructionRequested { get; } = new();
        public Subject<BuildingCategoryModel> BuildingsCategoryRequested { get; } = new();
        public Subject<BuildingCategoryModel> BuildingsCategoryShown { get; } = new();
        public Subject<BuildingCategoryModel> BuildingsCategoryHidden { get; } = new();

        public Subject<RaceModel> PopulationPanelRequested { get; } = new();
        /// <summary>
        /// Several popup requests carry a bool rather than Unit, so each request passes a flag from
        /// the publisher. The matching close events carry Unit.
        /// </summary>
        public Subject<bool> OrdersPopupRequested { get; } = new();
        public Subject<OrderState> OrderPickPopupRequested { get; } = new();
        public Subject<Unit> OrderPickPopupClosed { get; } = new();
        public Subject<Unit> TrendsPopupRequested { get; } = new();
        public Subject<Unit> ResolvePopupRequested { get; } = new();
        public Subject<TraderAssaultRequest> TraderAssaultPopupRequested { get; } = new();
        public Subject<TraderAssaultResult> TraderAssaultResultPopupRequested { get; } = new();

        public Subject<RecipesPopupRequest> RecipesPopupRequested { get; } = new();
        public Subject<Unit> RecipesPopupCloseRequested { get; } = new();
        public Subject<Unit> RecipesPopupClosed { get; } = new();

        public Subject<bool> PaymentsPopupRequested { get; } = new();
        public Subject<Unit> PaymentsPopupClosed { get; } = new();

        public Subject<bool> TradeRoutesPopupRequested { get; } = new();
        public Subject<Unit> TradeRoutesPopupClosed { get; } = new();

        public Subject<bool> ConsumptionPopupRequested { get; } = new();
        public Subject<Unit> WildcardPopupRequested { get; } = new();

        public Subject<Unit> OrdersPopupOpened { get; } = new();
        public Subject<Unit> OrdersPopupClosed { get; } = new();

        public Subject<Unit> OnRewardsPopupRequested { get; } = new();
        public Subject<Unit> OnGameMenuRequested { get; } = new();

        public Subject<List<NewcomersGroup>> OnNewcomersPopupRequested { get; } = new();

        /// <summary>
        /// FireService subscribes to the ignited and died-down streams. It reacts only when the
        /// emitted hearth is the main hearth, swapping the burning-fire effect and the no-fire
        /// penalty.
        /// </summary>
        public Subject<Hearth> OnHearthIgnited { get; } = new();
        public Subject<Hearth> OnHearthDiedDown { get; } = new();
        public Subject<Hearth> OnHubLeveledUp { get; } = new();
        public Subject<Hearth> OnHubLeveledDown { get; } = new();
        
        /// <summary>
        /// Discovered goods are identified by a string here, unlike GoodAdded and GoodRemoved,
        /// which pass a Good.
        /// </summary>
        public Subject<string> OnGoodDiscovered { get; } = new();

        public Subject<GoodCategoryModel> GoodsCategoryRequested { get; } = new();

        // HOOKS
        public Subject<ExplosionRequest> OnExplosionRequested { get; } = new();

        /// <summary>
        /// Most streams from here on take request objects as payload. The reward chase pairs its
        /// request stream with started and ended streams that pass a GladeState.
        /// </summary>
        public Subject<RewardChaseRequest> OnRewardChaseRequested { get; } = new();
        public Subject<GladeState> OnRewardChaseStarted { get; } = new();
        public Subject<GladeState> OnRewardChaseEnded { get; } = new();

        public Subject<DeathMissileRequest> OnDeathMissileRequested { get; } = new();

        public Subject<BuildingDestructionRequest> OnBuildingDestructionRequested { get; } = new();
        public Subject<RoadsFloodEffectModel> OnRoadsFloodRequested { get; } = new();
        public Subject<RewardsPack> OnRewardsPackGranted { get; } = new();

        /// <summary>
        /// Each blocked stream carries a bool, so the same stream can emit both true and false
        /// values.
        /// </summary>
        public Subject<bool> OnTraderBlocked { get; } = new();
        public Subject<bool> OnRoutesBlocked { get; } = new();
        public Subject<bool> OnOrdersBlocked { get; } = new();
        public Subject<bool> OnLeavingBlocked { get; } = new();
        public Subject<bool> OnReputationFromResolveBlocked { get; } = new();
        public Subject<bool> OnFavoringBlocked { get; } = new();
        public Subject<bool> OnConsumptionControlBlocked { get; } = new();

        /// <summary>
        /// Area highlights come in request and release pairs. A building request takes an
        /// AreaRequest but its release takes the Building. The gatherer and house pairs use the
        /// same type both ways, and the hearth pair carries Unit.
        /// </summary>
        public Subject<AreaRequest> OnBuildingAreaRequested { get; } = new();
        public Subject<Building> OnBuildingAreaReleased { get; } = new();

        public Subject<Unit> OnHearthAreaRequested { get; } = new();
        public Subject<Unit> OnHearthAreaReleased { get; } = new();

        public Subject<GathererHut> OnGathererAreaRequested { get; } = new();
        public Subject<GathererHut> OnGathererAreaReleased { get; } = new();

        public Subject<House> OnHouseAreaRequested { get; } = new();
        public Subject<House> OnHouseAreaReleased { get; } = new();

        public Subject<MonitorIndicatorLocation> OnMonitorIndicatorRequested { get; } = new();

        public Subject<RaceModel> OnRacePanelShowRequested { get; } = new();
        public Subject<RaceModel> OnRacePanelHideRequested { get; } = new();

        public Subject<Building> OnBuildingPanelShown { get; } = new();
        public Subject<Building> OnBuildingPanelClosed { get; } = new();

        /// <summary>
        /// External orders report start, completion, cancellation and tracking changes as four
        /// streams, each passing the affected OrderState.
        /// </summary>
        public Subject<OrderState> OnExternalOrderStarted { get; } = new();
        public Subject<OrderState> OnExternalOrderCompleted { get; } = new();
        public Subject<OrderState> OnExternalOrderCanceled { get; } = new();
        public Subject<OrderState> OnExternalOrderTrackingChanged { get; } = new();

        public Subject<Unit> OnCornerstonesPopupShown { get; } = new();

        public Subject<Relic> OnRelicResolved { get; } = new();
        public Subject<Relic> OnRelicInvestigationStarted { get; } = new();
        public Subject<Relic> OnRelicInvestigationStopped { get; } = new();
        /// <summary>
        /// Relic decision changes pass only an int, unlike the other relic streams, which pass the
        /// Relic itself.
        /// </summary>
        public Subject<int> OnRelicDecisionChanged { get; } = new();

        public Subject<NaturalResource> OnResourceHighlightRequested { get; } = new();
        public Subject<NaturalResource> OnResourceHighlightReleased { get; } = new();

        public Subject<Workshop> WorkshopNetworkRequested { get; } = new();
        public Subject<Workshop> WorkshopNetworkReleased { get; } = new();

        public Subject<Unit> OnCropsWitherRequested { get; } = new();

        public Subject<Good> OnGoodSacraficed { get; } = new();

        /// <summary>
        /// Grass growth is requested at a Vector2Int position, the same payload type used by
        /// OnFocusRequested and OnFocusReleased.
        /// </summary>
        public Subject<Vector2Int> OnGrassGrowRequested { get; } = new();

        public Subject<OreSpawnRequest> OnOreSpawnRequested { get; } = new();

        /// <summary>
        /// Focus can target a grid position or a Transform, and each form has its own request and
        /// release streams.
        /// </summary>
        public Subject<Vector2Int> OnFocusRequested { get; } = new();
        public Subject<Vector2Int> OnFocusReleased { get; } = new();
        public Subject<Transform> OnFocusTransformRequested { get; } = new();
        public Subject<Transform> OnFocusTransformReleased { get; } = new();

        public Subject<UpgradableBuilding> OnBuildingUpgraded { get; } = new();

        public Subject<Unit> OnRainpunkTabRequested { get; } = new();
        public Subject<Vector3> OnLightningVFXRequested { get; } = new();
        /// <summary>
        /// Pointer lock and release pass a plain object, so any value can be sent and listeners
        /// receive it as object.
        /// </summary>
        public Subject<object> OnPointerLocked { get; } = new();
        public Subject<object> OnPointerReleased { get; } = new();
        public Subject<Transform> OnCameraRotated { get; } = new();
        /// <summary>
        /// These last three are ReactiveProperty like those at the top: the active terrain, picked
        /// race and blight material keep their latest value.
        /// </summary>
        public ReactiveProperty<Terrain> ActiveTerrain { get; } = new();
        public ReactiveProperty<RaceModel> PickedRace { get; } = new();
        public ReactiveProperty<Material> BlightMaterial { get; } = new();
    }
}
