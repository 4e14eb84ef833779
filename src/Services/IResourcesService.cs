/*
 * Declares natural-resource tracking: a lookup by grid position, lists by name, camp data, the
 * current harvest request, register and unregister calls, a removal stream and a camp distance
 * check.
 */
using System;
using Rendania.Buildings;
using Rendania.MapObjects;
using UniRx;
using UnityEngine;
using System.Collections.Generic;


namespace Rendania.Services {
	public interface IResourcesService : IGameService {
		IObservable<NaturalResource> OnResourceRemoved { get; }
		
		/// <summary>
		/// A ReactiveProperty, so subscribers see changes and any holder can set Value.
		/// </summary>
		ReactiveProperty<HarvestRequest>                               CurrentHarvestRequest   { get; }
		/// <summary>
		/// Keyed by Vector2Int, the same key type that GetNaturalResource and HasNaturalResource
		/// take.
		/// </summary>
		Dictionary<Vector2Int, NaturalResource>                        NaturalResources        { get; }
		Dictionary<string, List<NaturalResource>>                      AvailableResources      { get; }
		Dictionary<string, List<CampModel>>                            CampsMatrix             { get; }
		Vector2Int                                                     LastRemovedResource     { get; }

		NaturalResource GetNaturalResource( Vector2Int pos );
		void RegisterResource( NaturalResource         resource );
		void UnregisterResource( NaturalResource       resource );
		bool HasNaturalResource( Vector2Int            pos );
		bool InDistance( Camp                          camp, NaturalResource res );
	}
}
