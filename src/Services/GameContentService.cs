/*
 * Tracks which buildings are unlocked in the current game, keeping building names in saved
 * ContentState and a sorted reactive list of BuildingModel objects for listeners. On loading it
 * fills the saved names once for a fresh game, rebuilds the model list from them and subscribes to
 * game results. Unlock and Lock update the saved names, NewBuildings and the reactive list
 * together and force a notification. Unlocking a building that replaces another locks the replaced
 * one first.
 */
using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Model.Configs;
using Rendania.Model.State;
using Rendania.Services.Meta;
using Rendania.WorldMap;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Services
{
	public class GameContentService : GameService, IGameContentService
	{
		public Subject<BuildingModel> OnBuildingUnlocked { get; } = new();
		public Subject<BuildingModel> OnBuildingReplecing { get; } = new();

		public ReactiveProperty<System.Collections.Generic.List<BuildingModel>> Buildings { get; } = new();

		public System.Collections.Generic.List<BuildingModel> NewBuildings { get; } = new();

		private ContentState State => Serviceable.StateService.Content;

		protected override IService[] GetDependencies() => new IService[] { Serviceable.StateService, Serviceable.BiomeService };

		protected override UniTask OnLoading()
		{
			EnsureInitialState();
			CacheProperties();
			PrepareForGameEnd();

			return base.OnLoading();
		}

		private void PrepareForGameEnd()
		{
			// Game conditions are re-randomized after a result only when reputation reached at
			// least 1 and the game is a regular one.
			Serviceable.ReputationService.OnGameResult
				.Where(_ => Serviceable.StateService.GameObjectives.reputation >= 1 && !Serviceable.ConditionsService.IsNotRegularGame())
				.Subscribe(Serviceable.MetaStateService.RandomizeGameConditions)
				.AddTo(destroyDisposables);
		}

		private void EnsureInitialState()
		{
			EnsureBuildings();
		}

		private void EnsureBuildings()
		{
			// A non-empty saved list means the game was already set up, so the initial selection
			// runs only for a fresh game.
			if (State.buildings.Count > 0)
			{
				return;
			}

			State.essentialBuildings = Serviceable.MetaStateService.Content.essentialBuildings.ToList();

			// A building is kept if it is pickable or essential, and then only if it is essential
			// and owned in meta content, or named among embark buildings; an essential building
			// not owned and not embarked is left out. Optional buildings are appended, and
			// Distinct drops duplicates before names are stored.
			State.buildings = Serviceable.Settings.Buildings
				.Where(b => b.canBePicked || IsEssential(b))
				.Where(b =>
					IsEssential(b) && Serviceable.MetaStateService.Content.buildings.Contains(b.Name)
					|| Serviceable.MetaStateService.GameConditions.embarkBuildings.Any(p => p == b.Name))
				.Concat(GetOptionalBuildings())
				.Distinct()
				.Select(b => b.Name)
				.ToList();
		}

		private System.Collections.Generic.IEnumerable<BuildingModel> GetOptionalBuildings()
		{
			var buildings = new System.Collections.Generic.List<BuildingModel>();

			// Tutorials get no optional buildings; otherwise rainpunk buildings are added only
			// when rainpunk is enabled.
			if (Serviceable.TutorialService.IsAnyTutorial(Serviceable.Biome))
			{
				return buildings;
			}

			if (Serviceable.MetaPerksService.IsRainpunkEnabled())
			{
				buildings.AddRange(Serviceable.Settings.rainpunkConfig.buildingsToUnlock);
			}

			return buildings;
		}

		private void CacheProperties()
		{
			// Names are resolved through settings and ordered by Order, so the reactive list
			// starts sorted.
			Buildings.Value = State.buildings
				.Select(b => Serviceable.Settings.GetBuilding(b))
				.OrderBy(b => b.Order)
				.ToList();
		}

		public void Unlock(BuildingModel building)
		{
			if (IsUnlocked(building))
			{
				return;
			}

			// Replacement runs first, so OnBuildingReplecing fires and the old building is locked
			// before the new one is added and announced.
			if (building.replaces != null)
			{
				Replace(building);
			}

			NewBuildings.Add(building);
			State.buildings.Add(building.Name);
			Buildings.Value.Add(building);
			// The list is swapped for a freshly sorted copy and subscribers are notified even when
			// the contents compare equal.
			Buildings.SetValueAndForceNotify(GetSortedBuildings());

			OnBuildingUnlocked.OnNext(building);
		}

		private void Replace(BuildingModel parent)
		{
			Lock(parent.replaces);
			OnBuildingReplecing.OnNext(parent);
		}

		public void Lock(BuildingModel building)
		{
			if (!IsUnlocked(building))
			{
				return;
			}

			NewBuildings.Remove(building);
			State.buildings.Remove(building.Name);
			Buildings.Value.Remove(building);
			// Removal keeps the order, so the same list instance is pushed again; a plain
			// assignment of the same reference would not notify subscribers.
			Buildings.SetValueAndForceNotify(Buildings.Value);
		}

		public bool IsUnlocked(BuildingModel building)
		{
			// Unlock state is read from the reactive model list, not from the saved names.
			return Buildings.Value.Contains(building);
		}

		private System.Collections.Generic.List<BuildingModel> GetSortedBuildings()
		{
			return Buildings.Value.OrderBy(b => b.Order).ToList();
		}

		public bool IsEssential(BuildingModel building) => IsEssential(building.Name);

		public bool IsEssential(string building) => State.essentialBuildings.Contains(building);

		public void RemoveFromEssential(string building) => State.essentialBuildings.Remove(building);
	}
}
