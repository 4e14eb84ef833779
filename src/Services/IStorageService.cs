/*
 * Declares storage access: the main Storage, building and ingredient storages keyed by int id with
 * register and unregister, per-good amounts and discovery, per-minute good and water rates, and
 * lookups by position or distance.
 */
using System.Collections.Generic;
using Rendania.Buildings;
using Rendania.Model;
using UnityEngine;

namespace Rendania.Services {
	public interface IStorageService : IGameService {
		Storage Main { get; }
		Dictionary<int, BuildingStorage>            LocalStorages { get; }
		Dictionary<int, BuildingIngredientsStorage> IngredientsStorages { get; }

		Storage GetStorage();
		int GetAmount( string  goodName );
		int GetAmountWithLimit( string goodName );
		bool WasDiscovered( string name );
		void AddsGoodPerMinute( Good      good );
		void RemoveGoodPerMinute( Good    good );
		void AddsWaterPerMinute( WaterModel  water, int amount );
		void RemoveWaterPerMinute( WaterModel water, int amount );

		void Register( BuildingStorage    storage );
		void Unregister( BuildingStorage  storage );
		bool HasStorage( int              id );
		IStorage GetStorage( int          id );
		/// <summary>
		/// Searches by good name and a Vector2 position, with a flag for respecting limits, and
		/// returns the IStorage interface, not a concrete type.
		/// </summary>
		IStorage GetLocalStorageWith( string goodName, Vector2 pos, bool respectLimit );
		bool InDistance( IStorage         storage, Building building );

		void Register( BuildingIngredientsStorage   storage );
		void Unregister( BuildingIngredientsStorage storage);
		BuildingIngredientsStorage GetIngredientsStorage( int id );
	}
}
