/*
 * Shows a timed effect on a building each time it is placed or finishes moving, only for models
 * with showPlacedEffect set. Once the game is ready, it reads the biome's placed-effect prefabs by
 * size and pre-creates two hidden instances per size. Only then does it subscribe, so the prefab
 * and pool tables exist before any event arrives. Each instance is taken from the pool and shown
 * for the biome's duration, then hidden and returned.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.WorldMap;
using UniRx;
using UnityEngine;

namespace Rendania.Controller.Buildings
{
	public class BuildingsPlacedEffectsController : GameMB
	{
		private void Start() => CallWhenGameReady(SetUp);

		private void SetUp()
		{
			PreparePrefabs();
			PreparePool();
			PrepareForEvents();
		}

		private void PreparePrefabs()
		{
			foreach (var b in BiomService.Graphics.buildingPlacedEffects)
				prefabs.Add(b.size, b.prefab);
		}

		private void PreparePool()
		{
			foreach (var b in prefabs)
			{
				pool.Add(b.Key, new List<BuildingSizeEffect>(2));

				for (var i = 0; i < InitialPool; i++)
				{
					var effect = Instantiate(b.Value, transform);
					pool[b.Key].Add(effect);
					effect.SetActive(false);
				}
			}
		}

		private void PrepareForEvents()
		{
			GameBlackboardService
				.BuildingPlaced
				.Subscribe(TryShowingEffect)
				.AddTo(this);

			GameBlackboardService
				.BuildingMoveFinished
				.Subscribe(TryShowingEffect)
				.AddTo(this);
		}

		private void TryShowingEffect(Building building)
		{
			if (!building.BuildingModel.showPlacedEffect)
				return;

			// Falls back to the prefab of the rotated size, shown inverted, when the exact size
			// has none; with neither, no effect is shown.
			if (HasEffectForSize(building.BuildingModel.size))
				ShowEffect(building, building.BuildingModel.size, false).Forget();
			else if (CanInvertEffectForSize(building.BuildingModel.size))
				ShowEffect(building, building.BuildingModel.size.Rotate(), true).Forget();
		}

		private async UniTaskVoid ShowEffect(Building building, Vector2Int size, bool inverted)
		{
			var effect = GetEffectFor(size);
			effect.SetUp(building, inverted);
			await Tasks.DelaySec(BiomService.Graphics.buildingPlacedEffectsLenght, GetDestroyToken(), true);

			// The pool key is the size that chose the prefab, not the building's own size, so
			// inverted instances go back to the pool they came from.
			pool[size].Add(effect);
			effect.SetActive(false);
		}

		private BuildingSizeEffect GetEffectFor(Vector2Int size)
		{
			// An empty pool creates a fresh instance under this transform. It joins the pool after
			// its delay, so the pool grows to the peak number of overlapping effects.
			if (pool[size].Count > 0)
			{
				var effectLike = pool[size][0];
				pool[size].RemoveAt(0);
				return effectLike;
			}

			return Instantiate(prefabs[size], transform);
		}

		private bool HasEffectForSize(Vector2Int size) => prefabs.ContainsKey(size);

		private bool CanInvertEffectForSize(Vector2Int size) => prefabs.ContainsKey(size.Rotate());

		private readonly Dictionary<Vector2Int, BuildingSizeEffect> prefabs =
			new Dictionary<Vector2Int, BuildingSizeEffect>(16);

		private readonly Dictionary<Vector2Int, List<BuildingSizeEffect>> pool =
			new Dictionary<Vector2Int, List<BuildingSizeEffect>>(16);

		private const int InitialPool = 2;
	}
}
