/*
 * Runs a gathering camp. Each forager in a workplace slot gets a production record for a random
 * active recipe that has a reachable resource. The record is started when gathering begins. When
 * it finishes, the resource's main product and any random extras, scaled by the worker's
 * multiplier, go into camp storage. Camp reads fixed settings from CampModel and keeps mutable
 * data in CampState, whose production array shares slot indexes with workers. CampResourceFinder
 * decides, under the current camp mode, whether a recipe can run and which one. SetUp must run
 * before any production call because it creates the finder and binds the storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings.UI;
using Rendania.Characters.Villagers;
using Rendania.Model;
using Rendania.Services;
using Rendania.Services.Events;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Buildings {

	/// <summary>
	/// EditorSetUp fetches both required components into the serialized fields.
	/// </summary>
	[RequireComponent(typeof(CampView), typeof(BuildingStorage))]
	public class Camp : ProductionBuilding {

		[SerializeField] BuildingStorage productionStorage;

		public CampState state;
		public CampModel model;
		public CampView view;
		
		CampResourceFinder resourceFinder;

		public override BuildingState BuildingState => state;
		public override BuildingView BuildingView => view;
		public override BuildingModel BuildingModel => model;
		public override string Profession => model.profession.Name;
		public override int[] Workers => state.workers;
		public override WorkplaceModel[] Workplaces => model.workplaces;
		protected override ProductionBuildingView ProductionView => view;
		public override BuildingStorage ProductionStorage => productionStorage;
		public override ProductionBuildingState ProductionBuildingState => state;
		public override UpgradableBuildingState UpgradableState => state;
		public override UpgradableBuildingModel UpgradableModel => model;

		public void SetUp(CampModel model, CampState state) {
			this.model = model;
			this.state = state;
			// Binds the storage component to the saved goods collection and caps it at the model's
			// maxStorage.
			ProductionStorage.SetUp(this, state.storage, model.maxStorage);
			resourceFinder = new CampResourceFinder(this);
		}

		public void Restore(CampModel model, CampState state) {
			// Restore uses the same binding as a fresh camp, then lets the base class rebuild the
			// building from the loaded state.
			SetUp(model, state);
			RestoreBuilding();
		}

		protected override void Register() {
			GameMB.BuildingsService.Register(this);
			RegisterStorage();
			UpdateWorkersIndicator();
		}

		protected override void UpdateWorkersIndicator() {
			// The missing-workers indicator appears only on a finished, awake camp that has no
			// workers at all.
			view.ShowWorkers(state.finished && !state.isSleeping && CountWorkers() == 0);
		}

		public bool CanStartProduction() {
			return resourceFinder.AnyResourceAvailable();
		}

		public CampRecipeModel GetRecipeModel(CampProductionState production) =>
			MB.Settings.GetCampRecipe(production.recipe);

		public float GetProductionTime(CampProductionState production) => GameMB.EffectsService.GetBuildingProductionTime(
			this,
			GetRecipeModel(production),
			GetRecipeModel(production).productionTime
		);

		public CampProductionState CreateNewProduction(int villager) {
			// The slot index is the villager's position in the workers array. A result of -1 means
			// the villager is not employed here, and this throws in every build, not only under
			// assertions.
			if (GetIndexOf(villager) == -1) {
				throw new Exception($"{villager} want's to start production in {this} but he is not working here");
			}
			// These checks run only in assertion debug mode.
			if (DebugModes.Assertions) {
				Assert.IsTrue(CanStartProduction());
				Assert.IsNull(
					state.production[GetIndexOf(villager)],
					$"[{villager}] is trying to create new production but his slot already has some production"
				);
			}
			CampProductionState production = CreateProduction(villager);
			state.production[GetIndexOf(villager)] = production;
			return production;
		}

		CampProductionState CreateProduction(int villager) {
			// The finder throws when no active recipe has a reachable resource, so
			// CanStartProduction should be true before this is called.
			return CreateProduction(resourceFinder.GetRandomPossibleRecipe(), villager);
		}

		CampProductionState CreateProduction(CampRecipeModel recipe, int villager) {
			return new CampProductionState {
				worker = villager,
				recipe = recipe.Name,
				refGood = recipe.refGood.ToGood(),
				multiplier = GetProductionMultiplier(GameMB.VillagersService.GetVillager(villager))
			};
		}

		public void StartProduction(CampProductionState production, NaturalResourceModel resource) {
			if (DebugModes.Assertions) {
				Assert.IsTrue(state.production.Contains(production));
				Assert.IsTrue(production.startTime == 0);
			}
			// The resource name and main product recorded here are read back by FinishProduction
			// to decide what to store.
			production.SetAsStarted(GameMB.GameTime, GetRecipeModel(production).productionTime, resource.Name, GetMainProduct(production, resource));
			view.ShowProduction();
		}

		public void GatheringCompleted(CampProductionState production) {
			// Only dispatches the finished event; goods are stored later by FinishProduction.
			DispatchProductionFinished(production);
		}

		public void FinishProduction(CampProductionState production) {
			if (DebugModes.Assertions) {
				Assert.IsTrue(state.production.Contains(production));
			}
			StoreProducedGoods(production, GetRecipeModel(production), GetResourceModel(production));
			ProductionStopped(production);
			// The production view stops only once no slot still holds a started production.
			if (CountOngoingProductions() == 0) {
				view.StopProduction();
			}
		}

		void StoreProducedGoods(CampProductionState production, CampRecipeModel recipe, NaturalResourceModel resource) {
			// store producd good
			Store(production.mainProduct * production.multiplier);

			// store all additional goods
			foreach (GoodRefChance grc in resource.extraProduction) {
				// Each extra product rolls its own chance, so any number of extras from none to
				// all can be stored. Every stored good, main or extra, uses the same multiplier.
				if (grc.Random()) {
					Store(GetProduction(grc.ToGood(), recipe, true) * production.multiplier);
				}
			}
		}

		Good GetMainProduct(CampProductionState production, NaturalResourceModel resource) =>
			GetProduction(resource.production.ToGood(), GetRecipeModel(production), false);
		
		/// <summary>
		/// Every stored good is also reported to the stats and production services.
		/// </summary>
		void Store(Good good) {
			ProductionStorage.Store(good);
			GameMB.StatsService.GoodProduced(good);
			GameMB.ProductionService.GoodProduced(good, model);
		}

		/// <summary>
		/// Counts slots whose production exists and has started; empty slots count as zero.
		/// </summary>
		int CountOngoingProductions() => state.production.Sum(p => p?.WasStarted == true ? 1 : 0);

		public CampProductionState GetProductionFor(int villagerId) {
			return state.production[GetIndexOf(villagerId)];
		}

		public void ProductionBreaked(CampProductionState production) {
			if (DebugModes.Assertions) {
				Assert.IsTrue(state.production.Contains(production));
			}
			Log.Info($"[{production.worker}] had to break production of {production}!");
			ProductionStopped(production);
		}

		void ProductionStopped(CampProductionState production) {
			if (DebugModes.Assertions) {
				Assert.IsTrue(state.production.Contains(production));
			}
			// Nulling the slot frees it, which lets the next CreateNewProduction for that worker
			// pass its empty-slot check.
			state.production[GetIndexOf(production)] = null;
		}

		protected override void Unregister() {
			GameMB.BuildingsService.Unregister(this);
		}

		protected override void OnRemoved() {
			base.OnRemoved();
			// Foragers are told about the removal before the storage is disposed. State is
			// unregistered only for camps that were placed.
			ClearWorkers();
			ClearCarts();
			DisposeStorage();
			if (state.placed) {
				GameMB.StateService.Unregister(state);
			}
		}

		void DisposeStorage() {
			ProductionStorage.Dispose();
		}

		void RegisterStorage() {
			ProductionStorage.Register();
		}

		void ClearWorkers() {
			foreach (int villager in state.workers) {
				// A worker id of zero or less marks an empty slot.
				if (villager > 0) {
					this.GetVillagerRole<Forager>(villager).ReactToRemovedCamp();
				}
			}
		}

		protected override void OnPicked() {
			CampPanel.Instance.Show(this);
		}

		protected override void OnPlacingStarted() {
			view.ShowPlacingStarted(this);
		}

		protected override void OnPlaced() {
			view.ShowPlaced();
		}

		protected override void RegisterState() {
			GameMB.StateService.Register(state);
		}

		public void ShowArea() {
			view.ShowArea(this);	
		}

		public void HideArea() {
			view.HideArea();
		}

		int GetIndexOf(CampProductionState production) {
			return Array.IndexOf(state.production, production);
		}

		public CampRecipeModel GetRecipeModel(RecipeState state) =>
			MB.Settings.GetCampRecipe(state.model);

		NaturalResourceModel GetResourceModel(CampProductionState production) =>
			MB.Settings.GetNaturalResource(production.resourceModel);

		public void SwitchProductionOf(RecipeState recipe) => recipe.active = !recipe.active;

		public override void UpdateProduction() {
			foreach (CampProductionState production in state.production) {
				// Only started, unfinished productions advance, each at the rate for its own
				// recipe.
				if (production != null && production.WasStarted && !production.IsFinished) {
					production.Update(GameMB.GameTime, GetProductionRate(production.recipe));
				}
			}
		}

		public void SetMode(CampMode mode) {
			if (state.mode == mode) {
				return;
			}
			state.mode = mode;
			// Switching to All cannot exclude any resource, so foragers keep their current
			// targets. Stricter modes cancel gathering that may now aim at an excluded resource.
			if (mode == CampMode.All) {
				return;
			}
			foreach (int villager in state.workers) {
				if (villager <= 0) {
					continue;
				}
				AdjustForagerToModeChange(this.GetVillagerRole<Forager>(villager));
			}
		}

		/// <summary>
		/// Cancel gathering destinawion during wandering to avoid gathering blocked resources.
		/// </summary>
		void AdjustForagerToModeChange(Forager forager) {
			// Foragers in any other phase are left to continue.
			if (forager.Gathering is Forager.GatheringPhase.GoingToResource or Forager.GatheringPhase.Gathering) {
				forager.StopCurrentAction();
			}
		}
		
		protected override void EditorSetUp() {
			base.EditorSetUp();
			this.EnsureComponent(productionStorage, out productionStorage);
			this.EnsureComponent(view, out view);
		}

	}

	/// <summary>
	/// Serializable class of the person camp
	/// </summary>
	[System.Serializable]
	public class CampState : ProductionBuildingState {

		/// <summary>
		/// Both workers and production are indexed by workplace slot and sized from the model's
		/// workplaces. A worker value of zero or less means the slot is empty.
		/// </summary>
		public int[] workers;
		public CampMode mode;

		public CampProductionState[] production;
		public List<RecipeState> recipes;
		public BuildingGoodsCollection storage;

		/// <summary>
		/// Newtonsoft.Json uses this constructor when loading a save.
		/// </summary>
		[JsonConstructor]
		private CampState() { }

		public CampState(
			CampModel model,
			List<RecipeState> initialRecipes,
			int id,
			int rotation,
			Good[] requiredGoods,
			CampMode mode
		) : base(model, id, rotation, requiredGoods) {
			this.mode = mode;
			production = new CampProductionState[model.workplaces.Length];
			workers = new int[model.workplaces.Length];
			storage = new BuildingGoodsCollection();
			recipes = initialRecipes;
		}

	}

	public class CampProductionState : ProductionState {

		public Good refGood; // product typoe; base product
		public Good mainProduct; // main product
		public string resourceModel;

		/// <summary>
		/// Extends the base start with the gathered resource name and the main product, which
		/// FinishProduction reads back.
		/// </summary>
		public void SetAsStarted(float startTime, float rawDuration, string resourceModel, Good mainProduct) {
			SetAsStarted(startTime, rawDuration);
			this.resourceModel = resourceModel;
			this.mainProduct = mainProduct;
		}

		public override string ToString() {
			return $"recipe {refGood}";
		}

	}
}
