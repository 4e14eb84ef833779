/*
 * When content reports a model being replaced, finds each finished building and construction whose
 * model is the one the new model replaces. It then calls Replace with the new model on each of
 * them.
 */
using System.Collections.Generic;
using Rendania.Buildings;
using UniRx;

namespace Rendania.Controller.Buildings
{
	public class BuildingsReplacementController : GameMB
	{
		private void Start() => CallWhenGameReady(SetUp);

		private void SetUp()
		{
			PrepareForEvents();
		}

		private void PrepareForEvents()
		{
			GameContentService
				.OnBuildingReplecing
				.Subscribe(OnBuildingReplecing)
				.AddTo(this);
		}

		private void OnBuildingReplecing(BuildingModel parent)
		{
			foreach (var child in GetBuildingsToRemove(parent))
				child.Replace(parent);
		}

		private List<Building> GetBuildingsToRemove(BuildingModel parent)
		{
			toRemoveCache.Clear();

			foreach (var building in BuildingsService.Buildings.Values)
				if (building.BuildingModel == parent.replaces)
					toRemoveCache.Add(building);

			foreach (var building in BuildingsService.Constructions.Values)
				if (building.BuildingModel == parent.replaces)
					toRemoveCache.Add(building);

			// The returned list is the shared cache and is cleared on the next call; Replace runs
			// only after both collections have been fully enumerated.
			return toRemoveCache;
		}

		private List<Building> toRemoveCache = new List<Building>();
	}
}
