/*
 * Keeps a lasting footprint graphic under each building whose model asks for one, drawing
 * instances from per-size pools. After the biome loads, it builds the prefab and pool tables and
 * subscribes to placement, move and removal events. It then queues RestoreBuildings for map
 * generation, so buildings that already exist get footprints too. activeFootprints maps each
 * building to its graphic. A removal or move-start event returns that graphic to its pool, and it
 * is not timed.
 */
using System.Collections.Generic;
using Rendania.Buildings;
using Rendania.WorldMap;
using UniRx;
using UnityEngine;

namespace Rendania.Controller.Buildings
{
	public class BuildingsFootprintsController : GameMB
	{
		private void Start() => BiomService.AddLoadingCallback(SetUp);

		private void SetUp()
		{
			PreparePrefabs();
			PreparePool();
			PrepareForEvents();

			// Gives footprints to the buildings already in BuildingsService once the map
			// generation callback runs.
			MapGenerationService.AddLoadingCallback(RestoreBuildings);
		}

		private void PreparePrefabs()
		{
			foreach (var b in BiomService.Graphics.footprints)
				prefabs.Add(b.size, b.prefab);
		}

		private void PreparePool()
		{
			foreach (var b in prefabs)
			{
				pool.Add(b.Key, new List<BuildingSizeEffect>(20));

				for (var i = 0; i < InitialPool; i++)
				{
					var effect = Instantiate(b.Value, transform);
					pool[b.Key].Add(effect);
					effect.SetActive(false);
				}
			}
		}

		private void RestoreBuildings()
		{
			foreach (var building in BuildingsService.Buildings.Values)
				TryAddingFootprint(building);
		}

		private void PrepareForEvents()
		{
			GameBlackboardService
				.BuildingPlaced
				.Subscribe(TryAddingFootprint)
				.AddTo(this);

			GameBlackboardService
				.FinishedBuildingRemoved
				.Subscribe(TryRemovingFootprint)
				.AddTo(this);

			GameBlackboardService
				.UnfinishedBuildingRemoved
				.Subscribe(TryRemovingFootprint)
				.AddTo(this);

			GameBlackboardService
				.BuildingMoveStarted
				.Subscribe(TryRemovingFootprint)
				.AddTo(this);

			GameBlackboardService
				.BuildingMoveFinished
				.Subscribe(TryAddingFootprint)
				.AddTo(this);
		}

		private void TryAddingFootprint(Building building)
		{
			if (!building.BuildingModel.useFootprintGraphic)
				return;

			// The exact size is preferred; otherwise the rotated size's prefab is used inverted,
			// and with neither the building gets no footprint.
			if (HasFootprintForSize(building.BuildingModel.size))
				SetUpFootprint(building, false);
			else if (CanInvertFootprintForSize(building.BuildingModel.size))
				SetUpFootprint(building, true);
		}

		private void SetUpFootprint(Building building, bool inverse)
		{
			var size = inverse ? building.BuildingModel.size.Rotate() : building.BuildingModel.size;
			var footprint = GetFootprintFor(size);
			// Dictionary.Add throws if the building already has a footprint, so each add must
			// follow a removal, as the move-started and move-finished pair does.
			activeFootprints.Add(building, footprint);
			footprint.SetUp(building, inverse);
		}

		private BuildingSizeEffect GetFootprintFor(Vector2Int size)
		{
			if (pool[size].Count > 0)
			{
				var effectLike = pool[size][0];
				pool[size].RemoveAt(0);
				return effectLike;
			}

			return Instantiate(prefabs[size], transform);
		}

		private void TryRemovingFootprint(Building building)
		{
			if (!building.BuildingModel.useFootprintGraphic || !activeFootprints.ContainsKey(building))
				return;

			var footprint = activeFootprints[building];
			activeFootprints.Remove(building);

			// Picks the same pool key SetUpFootprint used: the exact size when it has a prefab,
			// otherwise the rotated size.
			var size = HasFootprintForSize(building.BuildingModel.size)
				? building.BuildingModel.size
				: building.BuildingModel.size.Rotate();
			pool[size].Add(footprint);
			// Hidden rather than destroyed, so GetFootprintFor can reuse it for the next building
			// of that size.
			footprint.SetActive(false);
		}

		private bool HasFootprintForSize(Vector2Int size) => prefabs.ContainsKey(size);

		private bool CanInvertFootprintForSize(Vector2Int size) => prefabs.ContainsKey(size.Rotate());

		private readonly Dictionary<Vector2Int, BuildingSizeEffect> prefabs =
			new Dictionary<Vector2Int, BuildingSizeEffect>(16);

		private readonly Dictionary<Vector2Int, List<BuildingSizeEffect>> pool =
			new Dictionary<Vector2Int, List<BuildingSizeEffect>>(16);

		private readonly Dictionary<Building, BuildingSizeEffect> activeFootprints =
			new Dictionary<Building, BuildingSizeEffect>(1000);

		private const int InitialPool = 4;
	}
}
