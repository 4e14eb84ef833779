/*
 * Declares a shared blackboard of UniRx channels for game and UI events. Most members are
 * Subjects: a caller raises an event with OnNext, and every observer subscribed at that moment
 * receives it, with nothing kept for later subscribers. A few members are ReactiveProperty values,
 * such as the fog, cloud and blight materials, the active terrain and the picked race; these keep
 * a current value for whoever reads or subscribes. The channels cover requests to open panels and
 * popups, steps in the lives of buildings, roads, hearths and relics, and map effects such as
 * focus, explosions and highlights.
 */
using System;
using System.Collections.Generic;
using Rendania.Buildings;
using Rendania.Controller.Buildings;
using Rendania.MapObjects;
using Rendania.Model;
using Rendania.Model.Effects;
using Rendania.Model.Effects.Events;
using Rendania.Model.Orders;
using Rendania.Model.State;
using Rendania.View;
using Rendania.View.Popups.Recipes;
using UniRx;
using UnityEngine;

namespace Rendania.Services
{
    public interface IGameBlackboardService : IService
    {
        /// <summary>
        /// Holds whichever IHookedEffectsPreviewProvider is current. Assigning Value notifies
        /// subscribers, and a new subscriber receives the current provider immediately.
        /// </summary>
        ReactiveProperty<IHookedEffectsPreviewProvider> HookedEffectsPreviewProvider { get; }
        ReactiveProperty<Material> GladesFogMaterial { get; }
        ReactiveProperty<Material> DeepForestFogMaterial { get; }
        ReactiveProperty<Material> CloudsMaterial { get; }
        /// <summary>
        /// GoodAdded and GoodRemoved carry the Good involved, so listeners get it in the payload.
        /// </summary>
        Subject<Good> GoodAdded { get; }
        Subject<Good> GoodRemoved { get; }
        /// <summary>
        /// Panels are identified by their System.Type, so an observer can compare the received Type
        /// to decide whether the event concerns it.
        /// </summary>
        Subject<Type> PreviewPanelOpened { get; }
        Subject<Type> PreviewPanelClosed { get; }
        Subject<RaceModel> RacePanelOpened { get; }
        Subject<ProfessionModel> WorkerAssigned { get; }
        Subject<ProfessionModel> WorkerUnassigned { get; }
        /// <summary>
        /// Placement is reported on three separate subjects: started, placed and canceled. A
        /// listener tracking a placement in progress needs both BuildingPlaced and
        /// BuildingPlacingCanceled to see every way it ends.
        /// </summary>
        Subject<Building> BuildingPlacingStarted { get; }
        Subject<Building> BuildingPlaced { get; }
        Subject<Building> BuildingPlacingCanceled { get; }
        Subject<Building> BuildingFinished { get; }
        /// <summary>
        /// Removal is split between finished and unfinished buildings, so a listener interested in
        /// both must subscribe to FinishedBuildingRemoved and UnfinishedBuildingRemoved.
        /// </summary>
        Subject<Building> FinishedBuildingRemoved { get; }
        Subject<Building> UnfinishedBuildingRemoved { get; }
        /// <summary>
        /// Move events exist twice, as these plain subjects and the Copy subjects below. They are
        /// separate Subject instances, so an OnNext on one set reaches only its own subscribers.
        /// </summary>
        Subject<Building> BuildingMoveStarted { get; }
        Subject<Building> BuildingMoveFinished { get; }
        Subject<Building> BuildingMoveCanceled { get; }
        Subject<Building> BuildingMoveStartedCopy { get; }
        Subject<Building> BuildingMoveFinishedCopy { get; }
        Subject<Building> BuildingMoveCanceledCopy { get; }
        /// <summary>
        /// BuildingsUpgraded carries a BuildingModel, while OnBuildingUpgraded further down carries
        /// the UpgradableBuilding instance.
        /// </summary>
        Subject<BuildingModel> BuildingsUpgraded { get; }
        Subject<BlightCyst> OnBlightCystSpawned { get; }
        Subject<BlightCyst> OnBlightCystRemoved { get; }
        Subject<BlightCyst> OnBlightCystBurned { get; }
        Subject<Workshop> OnWaterUsed { get; }
        /// <summary>
        /// The typed finish and remove pairs for roads, decorations, houses, trading posts and
        /// altars give listeners the concrete type. BuildingFinished carries only the general
        /// Building.
        /// </summary>
        Subject<Road> RoadFinished { get; }
        Subject<Road> RoadRemoved { get; }
        Subject<Decoration> DecorationFinished { get; }
        Subject<Decoration> DecorationRemoved { get; }
        Subject<House> HouseFinished { get; }
        Subject<House> HouseRemoved { get; }
        Subject<Hearth> HearthRemoved { get; }
        Subject<Hearth> OnHearthCorrupted { get; }
        Subject<Storage> StorageFinished { get; }
        Subject<TradingPost> TradingPostFinished { get; }
        Subject<TradingPost> TradingPostRemoved { get; }
        Subject<Altar> AltarFinished { get; }
        Subject<Altar> AltarRemoved { get; }
        Subject<BuildingModel> BuildingConstructionRequested { get; }
        Subject<BuildingCategoryModel> BuildingsCategoryRequested { get; }
        Subject<BuildingCategoryModel> BuildingsCategoryShown { get; }
        Subject<BuildingCategoryModel> BuildingsCategoryHidden { get; }
        Subject<RaceModel> PopulationPanelRequested { get; }
        Subject<bool> OrdersPopupRequested { get; }
        Subject<OrderState> OrderPickPopupRequested { get; }
        Subject<Unit> OrderPickPopupClosed { get; }
        Subject<Unit> TrendsPopupRequested { get; }
        Subject<Unit> ResolvePopupRequested { get; }
        Subject<TraderAssaultRequest> TraderAssaultPopupRequested { get; }
        Subject<TraderAssaultResult> TraderAssaultResultPopupRequested { get; }
        /// <summary>
        /// The recipes popup uses three separate subjects: a request carrying a
        /// RecipesPopupRequest, RecipesPopupCloseRequested to ask for closing, and
        /// RecipesPopupClosed to report it.
        /// </summary>
        Subject<RecipesPopupRequest> RecipesPopupRequested { get; }
        Subject<Unit> RecipesPopupCloseRequested { get; }
        Subject<Unit> RecipesPopupClosed { get; }
        /// <summary>
        /// The payments and trade routes popups each pair a request subject with a Unit Closed
        /// subject. The orders popup has both OrdersPopupOpened and OrdersPopupClosed.
        /// </summary>
        Subject<bool> PaymentsPopupRequested { get; }
        Subject<Unit> PaymentsPopupClosed { get; }
        Subject<bool> TradeRoutesPopupRequested { get; }
        Subject<Unit> TradeRoutesPopupClosed { get; }
        Subject<bool> ConsumptionPopupRequested { get; }
        Subject<Unit> WildcardPopupRequested { get; }
        Subject<Unit> OrdersPopupOpened { get; }
        Subject<Unit> OrdersPopupClosed { get; }
        Subject<Unit> OnRewardsPopupRequested { get; }
        Subject<Unit> OnGameMenuRequested { get; }
        Subject<List<NewcomersGroup>> OnNewcomersPopupRequested { get; }
        Subject<Hearth> OnHearthIgnited { get; }
        Subject<Hearth> OnHearthDiedDown { get; }
        Subject<Hearth> OnHubLeveledUp { get; }
        Subject<Hearth> OnHubLeveledDown { get; }
        Subject<string> OnGoodDiscovered { get; }
        Subject<GoodCategoryModel> GoodsCategoryRequested { get; }
        /// <summary>
        /// Map effects are raised as request objects, such as ExplosionRequest, DeathMissileRequest
        /// or BuildingDestructionRequest, which carry the data each effect needs.
        /// </summary>
        Subject<ExplosionRequest> OnExplosionRequested { get; }
        Subject<RewardChaseRequest> OnRewardChaseRequested { get; }
        Subject<GladeState> OnRewardChaseStarted { get; }
        Subject<GladeState> OnRewardChaseEnded { get; }
        Subject<DeathMissileRequest> OnDeathMissileRequested { get; }
        Subject<BuildingDestructionRequest> OnBuildingDestructionRequested { get; }
        Subject<RoadsFloodEffectModel> OnRoadsFloodRequested { get; }
        Subject<RewardsPack> OnRewardsPackGranted { get; }
        /// <summary>
        /// These carry a bool rather than Unit, so one subject can signal both a true and a false
        /// state.
        /// </summary>
        Subject<bool> OnTraderBlocked { get; }
        Subject<bool> OnRoutesBlocked { get; }
        Subject<bool> OnOrdersBlocked { get; }
        Subject<bool> OnLeavingBlocked { get; }
        Subject<bool> OnReputationFromResolveBlocked { get; }
        Subject<bool> OnFavoringBlocked { get; }
        Subject<bool> OnConsumptionControlBlocked { get; }
        Subject<MonitorIndicatorLocation> OnMonitorIndicatorRequested { get; }
        /// <summary>
        /// Building areas are requested with an AreaRequest but released with only the Building.
        /// Gatherer areas use the GathererHut for both.
        /// </summary>
        Subject<AreaRequest> OnBuildingAreaRequested { get; }
        Subject<Building> OnBuildingAreaReleased { get; }
        Subject<Unit> OnHearthAreaRequested { get; }
        Subject<Unit> OnHearthAreaReleased { get; }
        Subject<GathererHut> OnGathererAreaRequested { get; }
        Subject<GathererHut> OnGathererAreaReleased { get; }
        Subject<RaceModel> OnRacePanelShowRequested { get; }
        Subject<RaceModel> OnRacePanelHideRequested { get; }
        Subject<Building> OnBuildingPanelShown { get; }
        Subject<Building> OnBuildingPanelClosed { get; }
        Subject<Unit> OnCornerstonesPopupShown { get; }
        Subject<OrderState> OnExternalOrderStarted { get; }
        Subject<OrderState> OnExternalOrderCompleted { get; }
        Subject<OrderState> OnExternalOrderCanceled { get; }
        Subject<OrderState> OnExternalOrderTrackingChanged { get; }
        Subject<Relic> OnRelicResolved { get; }
        Subject<Relic> OnRelicInvestigationStarted { get; }
        Subject<Relic> OnRelicInvestigationStopped { get; }
        Subject<int> OnRelicDecisionChanged { get; }
        Subject<NaturalResource> OnResourceHighlightRequested { get; }
        Subject<NaturalResource> OnResourceHighlightReleased { get; }
        Subject<Workshop> WorkshopNetworkRequested { get; }
        Subject<Workshop> WorkshopNetworkReleased { get; }
        Subject<Good> OnGoodSacraficed { get; }
        /// <summary>
        /// Grid requests carry a Vector2Int field, while the focus Transform variants carry a scene
        /// object instead.
        /// </summary>
        Subject<Vector2Int> OnGrassGrowRequested { get; }
        Subject<OreSpawnRequest> OnOreSpawnRequested { get; }
        Subject<Vector2Int> OnFocusRequested { get; }
        Subject<Vector2Int> OnFocusReleased { get; }
        Subject<Transform> OnFocusTransformRequested { get; }
        Subject<Transform> OnFocusTransformReleased { get; }
        Subject<UpgradableBuilding> OnBuildingUpgraded { get; }
        Subject<Unit> OnRainpunkTabRequested { get; }
        Subject<Unit> OnCropsWitherRequested { get; }
        /// <summary>
        /// Pointer lock and release take an untyped object payload, so any value may be sent.
        /// </summary>
        Subject<object> OnPointerLocked { get; }
        Subject<object> OnPointerReleased { get; }
        Subject<Vector3> OnLightningVFXRequested { get; }
        Subject<Transform> OnCameraRotated { get; }

        /// <summary>
        /// These reactive properties keep the last assigned terrain, picked race and blight
        /// material, so late subscribers still receive the current value.
        /// </summary>
        ReactiveProperty<Terrain> ActiveTerrain { get; }
        ReactiveProperty<RaceModel> PickedRace { get; }
        ReactiveProperty<Material> BlightMaterial { get; }
    }
}
