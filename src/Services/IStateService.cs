/*
 * Declares the game state hub: the root GameState, typed get-only accessors for named sections of
 * state, injecting a whole state, registering and unregistering actor and building states, saving
 * and unique ids. Every Register overload has an Unregister overload for the same state type, 18
 * for actors and 22 for buildings.
 */
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Characters.Carts;
using Rendania.Characters.Villagers;
using Rendania.Model.Effects;
using Rendania.Model.State;


namespace Rendania.Services {
	public interface IStateService : IGameService {
		/// <summary>
		/// Typed as GameState, the same type InjectState takes, so a state read here can be passed
		/// back in.
		/// </summary>
		GameState State { get; }

		// getters mostly

		BuildingsState Buildings { get; }
		/// <summary>
		/// Get-only, like every section accessor here; the interface declares no setter for any
		/// section.
		/// </summary>
		GameWorldState World { get; }
		ActorsState Actors { get; }
		GameStats Stats { get; }
		BuildingsEffectsState BuildingsEffects { get; }
		EffectsState Effects { get; }
		GameHookedEffectsState HookedEffects { get; }
		EngineState Engine { get; }
		CameraState Camera { get; }
		PrefsState Prefs { get; }
		GameplayState Gameplay { get; }
		OrdersState Orders { get; }
		GameObjectivesState GameObjectives { get; }
		TradeState Trade { get; }
		ContentState Content { get; }
		ConditionsState Conditions { get; }
		ReputationRewardsState ReputationRewards { get; }
		NewcomersState Newcomers { get; }
		TrendsState Trends { get; }
		EventsState Events { get; }
		HostilityState Hostility { get; }
		SeasonalEffectsState SeasonalEffects { get; }
		AltarChargesState Altar { get; }
		BlightActivationState BlightActivation { get; }
		TwitchGameState Twitch { get; }
		SealGameState SealGame { get; }

		/// <summary>
		/// Apart from the Register and Unregister overloads, this is the only member that takes
		/// state in; the rest return state, a task, an int or nothing.
		/// </summary>
		void InjectState( GameState state );

		// REGISTRATION - actors

		void Register( VillagerState state );
		/// <summary>
		/// The overload is chosen by the argument's compile-time type, so a new actor state type
		/// needs its own Register and Unregister pair, and adding one here obliges every
		/// implementing class to add it too.
		/// </summary>
		void Register( BuilderState state );
		void Register( ClerkState state );
		void Register( FarmerState state );
		void Register( FireKeeperState state );
		void Register( GathererState state );
		void Register( ForagerState state );
		void Register( MinerState state );
		void Register( WorkshopWorkerState state );
		void Register( CollectorWorkerState state );
		void Register( ScoutState state );
		void Register( BlightFighterState state );
		void Register( GeologistState state );
		void Register( RainCatcherWorkerState state );
		void Register( HaulerState state );
		void Register( CartState state );
		void Register( ProductionStorageCartState state );
		void Register( HaulerCartState state );

		// REGISTRATION - buildings

		void Register( HouseState house );
		/// <summary>
		/// Each building state type has its own pair, so FarmState and FarmfieldState, or
		/// CollectorState and the actor CollectorWorkerState, register separately.
		/// </summary>
		void Register( FarmState farm );
		void Register( FarmfieldState field );
		void Register( WorkshopState workshop );
		void Register( MineState mine );
		void Register( RoadState road );
		void Register( StorageState storage );
		void Register( HearthState hearth );
		void Register( GathererHutState gathererHut );
		void Register( CampState camp );
		void Register( DecorationState decoration );
		void Register( InstitutionState institution );
		void Register( RelicState relic );
		void Register( TradingPostState tradingPost );
		void Register( CollectorState collector );
		void Register( AltarState altar );
		void Register( ShrineState shrine );
		void Register( BlightPostState post );
		void Register( HydrantState hydrant );
		void Register( ExtractorState extractor );
		void Register( RainCatcherState rainCatcher );
		void Register( SealState seal );

		// UNREGISTRATION

		void Unregister( VillagerState state );
		void Unregister( BuilderState state );
		void Unregister( ClerkState state );
		void Unregister( FarmerState state );
		void Unregister( FireKeeperState state );
		void Unregister( GathererState state );
		void Unregister( ForagerState state );
		void Unregister( MinerState state );
		void Unregister( WorkshopWorkerState state );
		void Unregister( CollectorWorkerState state );
		void Unregister( ScoutState scout );
		void Unregister( BlightFighterState state );
		void Unregister( GeologistState state );
		void Unregister( RainCatcherWorkerState state );
		void Unregister( HaulerState state );
		void Unregister( CartState state );
		void Unregister( ProductionStorageCartState state );
		void Unregister( HaulerCartState state );

		void Unregister( HouseState house );
		void Unregister( FarmState farm );
		void Unregister( FarmfieldState field );
		void Unregister( WorkshopState workshop );
		void Unregister( MineState mine );
		void Unregister( RoadState road );
		void Unregister( StorageState storage );
		void Unregister( HearthState hearth );
		void Unregister( GathererHutState gathererHut );
		void Unregister( CampState camp );
		void Unregister( DecorationState decoration );
		void Unregister( InstitutionState institution );
		void Unregister( RelicState relic );
		void Unregister( TradingPostState tradingPost );
		void Unregister( CollectorState collector );
		void Unregister( AltarState altar );
		void Unregister( ShrineState shrine );
		void Unregister( BlightPostState post );
		void Unregister( HydrantState hydrant );
		void Unregister( ExtractorState extractor );
		void Unregister( RainCatcherState rainCatcher );
		void Unregister( SealState seal );

		/// <summary>
		/// Returns a UniTask, so a caller that needs the save finished must await it;
		/// ForceSaveState below is void and gives nothing to await.
		/// </summary>
		UniTask SaveState();

		void ForceSaveState();
		int GetUniqueId();
	}
}
