/*
 * Plays short timed effects on buildings, using pooled instances keyed by footprint size;
 * subclasses supply the prefab list, the duration, the event subscriptions and a per-building
 * filter. Once the game is ready, SetUp fills the prefab table and pre-creates hidden instances
 * for each size. Only then does it subscribe, so handlers never find empty tables. Each effect is
 * taken from the pool and placed on its building, then hidden and pooled again after Lenght
 * seconds.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using UnityEngine;

namespace Rendania.Controller.Buildings
{
	public abstract class BaseBuildingsEffectsController : GameMB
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
			// Dictionary.Add throws if two assets share a size, so each size may appear only once
			// in EffectsPrefabs.
			foreach (var b in EffectsPrefabs)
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

		protected void TryShowingEffect(Building building)
		{
			if (!ShouldShowFor(building))
				return;

			// A size with no prefab falls back to the prefab for the rotated size, shown inverted;
			// when neither exists the building gets no effect.
			if (HasEffectForSize(building.BuildingModel.size))
				ShowEffect(building, building.BuildingModel.size, false).Forget();
			else if (CanInvertEffectForSize(building.BuildingModel.size))
				ShowEffect(building, building.BuildingModel.size.Rotate(), true).Forget();
		}

		private async UniTaskVoid ShowEffect(Building building, Vector2Int size, bool inverted)
		{
			var effect = GetEffectFor(size);
			effect.SetUp(building, inverted);
			await Tasks.DelaySec(Lenght, GetDestroyToken());

			pool[size].Add(effect);
			effect.SetActive(false);
		}

		private BuildingSizeEffect GetEffectFor(Vector2Int size)
		{
			// Callers pass only sizes that are keys in prefabs, and PreparePool made a list for
			// each of them, so pool[size] exists.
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

		protected abstract float Lenght { get; }

		protected abstract IEnumerable<WorldMap.BuildingSizeAsset> EffectsPrefabs { get; }

		protected abstract void PrepareForEvents();

		protected abstract bool ShouldShowFor(Building building);

		private readonly Dictionary<Vector2Int, BuildingSizeEffect> prefabs =
			new Dictionary<Vector2Int, BuildingSizeEffect>(16);

		private readonly Dictionary<Vector2Int, List<BuildingSizeEffect>> pool =
			new Dictionary<Vector2Int, List<BuildingSizeEffect>>(16);

		private const int InitialPool = 2;
	}
}
