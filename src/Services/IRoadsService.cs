/*
 * Declares a road grid: sizing it, placing and removing roads, checking a cell by coordinates or
 * Vector2Int, and an actor speed query.
 */
using Rendania.Characters;
using Rendania.Buildings;
using UnityEngine;


namespace Rendania.Services {
	public interface IRoadsService : IGameService {
		float GetSpeedFor( Actor actor );
		void SetNewGrid( int width, int height );
		void PlaceRoad( Road road );
		void RemoveRoad( Road road );
		bool HasRoad( int x, int y );
		bool HasSameRoad( int x, int y, Road road );
		bool HasRoad( Vector2Int field );
		Road GetRoad( Vector2Int field );
	}
}
