/*
 * Holds the current GameState and exposes its sections as pass-through properties, so every read
 * goes to whatever object InjectState last stored. Loading starts the two game updaters and then
 * waits until a state has been injected. Buildings and actors are added to and removed from their
 * per-type lists through typed Register and Unregister overloads, which all funnel into two
 * generic helpers. It also hands out ids from the engine section's counter and passes the whole
 * state to the save service.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Characters.Carts;
using Rendania.Characters.Villagers;
using Rendania.Model.Effects;
using Rendania.Model.State;
using Rendania.Services.Saves;
using UnityEngine.Assertions;

namespace Rendania.Services {
	public class StateService : GameService, IStateService {
		private readonly MetaStateGameUpdater metaStateUpdater = new();
		private readonly CycleStateGameUpdater cycleStateGameUpdater = new();

		/// <summary>
		/// Null until InjectState runs; every property below dereferences it, so reading one
		/// earlier throws a NullReferenceException.
		/// </summary>
		private GameState state;

		public GameState State => state;
		/// <summary>
		/// Each property re-reads the field on every access, so a caller that kept a returned
		/// section object still holds the old one after a new state is injected.
		/// </summary>
		public BuildingsState Buildings => state.buildings;
		public GameWorldState World => state.world;
		public ActorsState Actors => state.actors;
		public EffectsState Effects => state.effects;
		public BuildingsEffectsState BuildingsEffects => state.buildingsEffects;
		public GameHookedEffectsState HookedEffects => state.hookedEffects;
		public GameStats Stats => state.stats;
		public EngineState Engine => state.engine;
		public CameraState Camera => state.camera;
		public PrefsState Prefs => state.prefs;
		public GameplayState Gameplay => state.gameplay;
		public OrdersState Orders => state.orders;
		public GameObjectivesState GameObjectives => state.gameObjectives;
		public TradeState Trade => state.trade;
		public ContentState Content => state.content;
		public ConditionsState Conditions => state.conditions;
		public ReputationRewardsState ReputationRewards => state.reputationRewards;
		public NewcomersState Newcomers => state.newcomers;
		public TrendsState Trends => state.trends;
		public EventsState Events => state.events;
		public HostilityState Hostility => state.hostility;
		public SeasonalEffectsState SeasonalEffects => state.seasonalEffects;
		public AltarChargesState Altar => state.altar;
		public BlightActivationState BlightActivation => state.blightActivation;
		public TwitchGameState Twitch => state.twitch;
		public SealGameState SealGame => state.sealGame;

		/// <summary>
		/// GoodsService is declared as the single dependency of this service.
		/// </summary>
		protected override IService[] GetDependencies() => new IService[] { Serviceable.GoodsService };

		protected override async UniTask OnLoading() {
			// Both subscriptions are added to destroyDisposables, so they are set up before any
			// state exists and live as long as that collection.
			metaStateUpdater.Init(destroyDisposables);
			cycleStateGameUpdater.Init(destroyDisposables);

			// Polls once per Update frame until InjectState supplies a state, so loading cannot
			// finish without one; if DestroyToken is cancelled first, the wait ends with an
			// OperationCanceledException instead.
			await UniTask.WaitUntil(() => state != null, PlayerLoopTiming.Update, DestroyToken);
		}

		/// <summary>
		/// Replaces the whole state reference without copying it; nothing prevents a later call,
		/// and subsequent property reads then see the new object.
		/// </summary>
		public void InjectState(GameState state) {
			this.state = state;
		}

		/// <summary>
		/// Each overload picks the BuildingsState list for its type, e.g. a HouseState goes into
		/// Buildings.houses; a type without an overload here cannot be registered, since the
		/// generic helper is private.
		/// </summary>
		public void Register(HouseState house) => Register(Buildings.houses, house);
		public void Register(FarmState farm) => Register(Buildings.farms, farm);
		public void Register(FarmfieldState field) => Register(Buildings.farmfields, field);
		public void Register(WorkshopState workshop) => Register(Buildings.workshops, workshop);
		public void Register(MineState mine) => Register(Buildings.mines, mine);
		public void Register(RoadState road) => Register(Buildings.roads, road);
		public void Register(StorageState storage) => Register(Buildings.storages, storage);
		public void Register(HearthState hearth) => Register(Buildings.hearths, hearth);
		public void Register(GathererHutState gathererHut) => Register(Buildings.gathererHuts, gathererHut);
		public void Register(CampState camp) => Register(Buildings.camps, camp);
		public void Register(DecorationState decoration) => Register(Buildings.decorations, decoration);
		public void Register(InstitutionState institution) => Register(Buildings.institutions, institution);
		public void Register(RelicState relic) => Register(Buildings.relics, relic);
		public void Register(TradingPostState tradingPost) => Register(Buildings.tradingPosts, tradingPost);
		public void Register(CollectorState collector) => Register(Buildings.collectors, collector);
		public void Register(AltarState altar) => Register(Buildings.altars, altar);
		public void Register(ShrineState shrine) => Register(Buildings.shrines, shrine);
		public void Register(BlightPostState post) => Register(Buildings.blightPosts, post);
		public void Register(HydrantState hydrant) => Register(Buildings.hydrants, hydrant);
		public void Register(ExtractorState extractor) => Register(Buildings.extractors, extractor);
		public void Register(RainCatcherState rainCatcher) => Register(Buildings.rainCatchers, rainCatcher);
		public void Register(SealState seal) => Register(Buildings.seals, seal);

		/// <summary>
		/// Shared by all Register overloads; the checks run only when DebugModes.Assertions is on,
		/// and Contains is a linear scan using Equals, so a call costs O(n) with assertions and
		/// amortised O(1) without.
		/// </summary>
		void Register<T>(List<T> list, T obj) where T : class {
			if( DebugModes.Assertions ) {
				Assert.IsNotNull(obj);
				Assert.IsFalse(list.Contains(obj));
			}

			// With assertions off, nothing stops a null or duplicate entry from being added, so
			// the same object can end up listed twice.
			list.Add(obj);
		}

		public void Unregister(HouseState house) => Unregister(Buildings.houses, house);
		public void Unregister(FarmState farm) => Unregister(Buildings.farms, farm);
		public void Unregister(FarmfieldState field) => Unregister(Buildings.farmfields, field);
		public void Unregister(WorkshopState workshop) => Unregister(Buildings.workshops, workshop);
		public void Unregister(MineState mine) => Unregister(Buildings.mines, mine);
		public void Unregister(RoadState road) => Unregister(Buildings.roads, road);
		public void Unregister(HearthState hearth) => Unregister(Buildings.hearths, hearth);
		public void Unregister(StorageState storage) => Unregister(Buildings.storages, storage);
		public void Unregister(GathererHutState gathererHut) => Unregister(Buildings.gathererHuts, gathererHut);
		public void Unregister(CampState camp) => Unregister(Buildings.camps, camp);
		public void Unregister(DecorationState decoration) => Unregister(Buildings.decorations, decoration);
		public void Unregister(InstitutionState institution) => Unregister(Buildings.institutions, institution);
		public void Unregister(RelicState relic) => Unregister(Buildings.relics, relic);
		public void Unregister(TradingPostState tradingPost) => Unregister(Buildings.tradingPosts, tradingPost);
		public void Unregister(CollectorState collector) => Unregister(Buildings.collectors, collector);
		public void Unregister(AltarState altar) => Unregister(Buildings.altars, altar);
		public void Unregister(ShrineState shrine) => Unregister(Buildings.shrines, shrine);
		public void Unregister(BlightPostState post) => Unregister(Buildings.blightPosts, post);
		public void Unregister(HydrantState hydrant) => Unregister(Buildings.hydrants, hydrant);
		public void Unregister(ExtractorState extractor) => Unregister(Buildings.extractors, extractor);
		public void Unregister(RainCatcherState rainCatcher) => Unregister(Buildings.rainCatchers, rainCatcher);
		public void Unregister(SealState seal) => Unregister(Buildings.seals, seal);

		/// <summary>
		/// Mirrors the Register helper: assertions check that the object is present, and the
		/// removal itself is a linear search.
		/// </summary>
		void Unregister<T>(List<T> list, T obj) where T : class {
			if( DebugModes.Assertions ) {
				Assert.IsNotNull(obj);
				Assert.IsTrue(list.Contains(obj));
			}

			// List.Remove deletes only the first matching entry and returns false without throwing
			// when the object is absent; that result is ignored here.
			list.Remove(obj);
		}

		/// <summary>
		/// Actor overloads work the same way against ActorsState lists, one list per actor type, so
		/// a villager and a worker state are kept in separate lists.
		/// </summary>
		public void Register(VillagerState villager) => Register(Actors.villagers, villager);
		public void Register(BuilderState state) => Register(Actors.builders, state);
		public void Register(ClerkState state) => Register(Actors.clerks, state);
		public void Register(FarmerState state) => Register(Actors.farmers, state);
		public void Register(FireKeeperState state) => Register(Actors.fireKeepers, state);
		public void Register(GathererState state) => Register(Actors.gatherers, state);
		public void Register(ForagerState state) => Register(Actors.foragers, state);
		public void Register(MinerState state) => Register(Actors.miners, state);
		public void Register(WorkshopWorkerState state) => Register(Actors.workshopWorkers, state);
		public void Register(CollectorWorkerState state) => Register(Actors.collectorWorkers, state);
		public void Register(ScoutState state) => Register(Actors.scouts, state);
		public void Register(BlightFighterState state) => Register(Actors.blightFighters, state);
		public void Register(GeologistState state) => Register(Actors.geologists, state);
		public void Register(RainCatcherWorkerState state) => Register(Actors.rainCatcherWorkers, state);

		/// <summary>
		/// Carts and haulers are also stored in ActorsState, each cart type in its own list.
		/// </summary>
		public void Register(CartState state) => Register(Actors.carts, state);
		public void Register(ProductionStorageCartState state) => Register(Actors.storageCarts, state);
		public void Register(HaulerCartState state) => Register(Actors.haulersCarts, state);
		public void Register(HaulerState state) => Register(Actors.haulers, state);

		public void Unregister(VillagerState villager) => Unregister(Actors.villagers, villager);
		public void Unregister(BuilderState state) => Unregister(Actors.builders, state);
		public void Unregister(ClerkState state) => Unregister(Actors.clerks, state);
		public void Unregister(FarmerState state) => Unregister(Actors.farmers, state);
		public void Unregister(FireKeeperState state) => Unregister(Actors.fireKeepers, state);
		public void Unregister(GathererState state) => Unregister(Actors.gatherers, state);
		public void Unregister(ForagerState state) => Unregister(Actors.foragers, state);
		public void Unregister(MinerState state) => Unregister(Actors.miners, state);
		public void Unregister(WorkshopWorkerState state) => Unregister(Actors.workshopWorkers, state);
		public void Unregister(CollectorWorkerState state) => Unregister(Actors.collectorWorkers, state);
		public void Unregister(ScoutState state) => Unregister(Actors.scouts, state);
		public void Unregister(BlightFighterState state) => Unregister(Actors.blightFighters, state);
		public void Unregister(GeologistState state) => Unregister(Actors.geologists, state);
		public void Unregister(RainCatcherWorkerState state) => Unregister(Actors.rainCatcherWorkers, state);

		public void Unregister(CartState state) => Unregister(Actors.carts, state);
		public void Unregister(ProductionStorageCartState state) => Unregister(Actors.storageCarts, state);
		public void Unregister(HaulerCartState state) => Unregister(Actors.haulersCarts, state);
		public void Unregister(HaulerState state) => Unregister(Actors.haulers, state);

		/// <summary>
		/// Pre-increments the counter in the engine section and returns the new value: with lastId
		/// at 41, the call stores and returns 42, and a counter at 0 yields 1 first; the counter
		/// lives inside the game state, so it is saved along with it.
		/// </summary>
		public int GetUniqueId() => ++Engine.lastId;

		/// <summary>
		/// Asserts that a state exists only in assertion mode, then awaits the save service with
		/// the current state; the call finishes when that save completes.
		/// </summary>
		public async UniTask SaveState() {
			if( DebugModes.Assertions ) {
				Assert.IsNotNull(state);
			}
			await Serviceable.GameSaveService.SaveState(state);
		}

		/// <summary>
		/// Synchronous counterpart that passes the current state straight to ForceSaveState,
		/// without the null assertion and without awaiting anything.
		/// </summary>
		public void ForceSaveState() => Serviceable.GameSaveService.ForceSaveState(state);
	}
}
