/*
 * Reacts to a building model being upgraded by showing a timed effect and a 3D sound on each
 * building of that model. After the biome loads, it builds per-size prefab and pool tables from
 * the biome's upgraded-effect assets, then subscribes, so lookups never hit a missing table. Each
 * effect comes from the pool and is placed on its building. It is hidden and pooled again after
 * the biome's upgrade duration.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Model;
using UniRx;
using UnityEngine;

namespace Rendania.Controller.Buildings
{
	public class BuildingsUpgradedEffectsController : GameMB
	{
		private void Start() => BiomService.AddLoadingCallback(SetUp);

		private void SetUp()
		{
			PreparePrefabs();
			PreparePool();
			PrepareForEvents();
		}

		private void PreparePrefabs()
		{
			foreach (var b in BiomService.Graphics.buildingUpgradedEffects)
				prefabs.Add(b.size, b.prefab);
		}

		private void PreparePool()
		{
			foreach (var b in prefabs)
			{
				pool.Add(b.Key, new List<BuildingSizeEffect>(10));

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
				.BuildingsUpgraded
				.Subscribe(AddToProcess)
				.AddTo(this);
		}

		private void AddToProcess(BuildingModel model)
		{
			var buildings = BuildingsService.GetBuildings(model.Name);
			// A null result from GetBuildings means there is nothing to show.
			if (buildings is null)
				return;

			foreach (var building in buildings)
				TryShowingEffect(building);
		}

		private void TryShowingEffect(Building building)
		{
			// Unlike the placed and finished effects, no model flag filters buildings here; a
			// building is skipped only when neither its size nor the rotated size has a prefab.
			if (HasEffectForSize(building.BuildingModel.size))
				ShowEffect(building, building.BuildingModel.size, false).Forget();
			else if (CanInvertEffectForSize(building.BuildingModel.size))
				ShowEffect(building, building.BuildingModel.size.Rotate(), true).Forget();
		}

		private async UniTaskVoid ShowEffect(Building building, Vector2Int size, bool inverted)
		{
			var effect = GetEffectFor(size);
			effect.SetUp(building, inverted);
			// The sound plays once per building at its position, so an upgrade covering many
			// buildings plays many sounds.
			PlaySoundEffect(building);
			await Tasks.DelaySec(BiomService.Graphics.buildingUpgradedEffectsLenght, GetDestroyToken());

			// Returned to the pool under the size that picked the prefab, which for inverted
			// effects is the rotated size.
			pool[size].Add(effect);
			effect.SetActive(false);
		}

		private BuildingSizeEffect GetEffectFor(Vector2Int size)
		{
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

		private void PlaySoundEffect(Building building) =>
			MB.SoundsManager.Play3DSoundEffect(MB.Sounds.BuildingUpgraded, building.Position);

		private readonly Dictionary<Vector2Int, BuildingSizeEffect> prefabs =
			new Dictionary<Vector2Int, BuildingSizeEffect>(16);

		private readonly Dictionary<Vector2Int, List<BuildingSizeEffect>> pool =
			new Dictionary<Vector2Int, List<BuildingSizeEffect>>(16);

		private const int InitialPool = 2;
	}
}
