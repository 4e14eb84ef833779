/*
 * Declares game statistics: reporting produced goods, satisfied needs, trades, deaths, trade
 * routes, discovered glades, wildcards and the game result, and querying counts for goods, water,
 * needs, resources, deposits and glades.
 */
using System.Collections.Generic;
using Rendania.Characters.Villagers;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Buildings;

namespace Rendania.Services {
	public interface IStatsService : IGameService {
		int GetProducedAmount( string        goodName );
		int GetProducedCycles( string        goodName );
		int GetWaterUsed( WaterModel         water );
		int GetSatisfiedNeedsAmount( string  needName );
		int GetSatisfiedNeedsAmount( NeedCategoryModel category );
		int GetResourcesRemovedAmount();
		int GetDepositsRemovedAmount();
		int GetDepositsChargeUsedAmount();

		void GoodProduced( Good    good );
		/// <summary>
		/// The reporting overloads take a Good, a GoodRef or a list of Goods.
		/// </summary>
		void GoodProduced( GoodRef goodRef );
		void GoodsProduced( IList<Good>good );
		void NeedSatisfied( string name );
		void TradeCompleted( float  value, bool  goodsSold );
		void VillagerDied( Villager villager );

		void TradeRouteStarted();
		void TradeRouteCollected( RouteState state );

		void GladeDiscovered( DangerLevel level );
		int CountDiscoveredGlades();
		/// <summary>
		/// Three glade counts: all, from a minimum DangerLevel, and of one exact level.
		/// </summary>
		int CountDiscoveredGlades( DangerLevel minLevel );
		int CountDiscoveredGladesOfLevel( DangerLevel level );

		void WildcardGained( int amount );
		void GameFinished( bool hasWon );
	}
}
