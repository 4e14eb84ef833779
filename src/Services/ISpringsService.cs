/*
 * Declares spring tracking: a position map and per-name lists, register and unregister, lookup by
 * field or int id, extractor notices, highlight Subjects, and removing or returning springs on the
 * grid.
 */
using System.Collections.Generic;
using Rendania.Buildings;
using Rendania.MapObjects;
using UniRx;
using UnityEngine;


namespace Rendania.Services {
	public interface ISpringsService : IGameService {
		Subject<Extractor>  OnHighlightRequested { get; }
		Subject<Extractor>  OnUnhiglightRequested { get; }

		Dictionary<Vector2Int, Spring>    Springs          { get; }
		Dictionary<string, List<Spring>>  AvailableSprings { get; }

		void Register( Spring               deposit );
		void Unregister( Spring             deposit );
		bool HasSpring( Vector2Int          field );
		Spring GetSpring( Vector2Int        field );
		bool IsSpringField( Vector2Int      field );
		/// <summary>
		/// The int id overloads sit beside Vector2Int ones, though both Springs maps are keyed by
		/// position or name, not id.
		/// </summary>
		bool HasSpring( int                 id );
		Spring GetSpring( int id );
		void ExtractorPlaced( Extractor     extractor );
		void ExtractorRemoved( Extractor    extractor );
		void RemoveSpringsFromGrid();
		void ReturnSpringsOnGrid();
	}
}
