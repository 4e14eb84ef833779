/*
 * Runs a farm whose work happens on farmfields inside a rectangle around its footprint. Because of
 * this, UpdateProduction is empty and results arrive through HarvestFinished. The rectangle and a
 * cached list of grass fields inside it are rebuilt on restore, placement, completion and moving.
 * The list also grows when a grass-growth event falls inside the rectangle. The counting methods
 * and the slow-update field check read that cached list, and recipes are handed out by least
 * recent pick among active ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings.UI;
using Rendania.Characters.Villagers;
using Rendania.Model;
using Rendania.View;
using Rendania.View.HUD;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Buildings
{
    public class Farm : ProductionBuilding
    {
        [SerializeField] private BuildingStorage productionStorage;

        public FarmState state;
        public FarmModel model;
        public FarmView view;
        /// <summary>
        /// Grass fields inside AreaRect, without duplicates. It is refreshed by CacheFieldsInArea
        /// and extended by grass-growth events.
        /// </summary>
        private List<Field> fieldsInArea = new List<Field>();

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
        public bool HasFieldsNearby { get; private set; } = true;
        public Rect AreaRect { get; private set; }


        /// <summary>
        /// Binds the production storage to the saved goods collection with the model's maxStorage
        /// limit. It also subscribes to grass events, so it has to run before any area work.
        /// </summary>
        public void SetUp(FarmModel model, FarmState state)
        {
            this.model = model;
            this.state = state;
            ProductionStorage.SetUp(this, state.storage, model.maxStorage);
            PrepareForEvents();
        }

        public void Restore(FarmModel model, FarmState state)
        {
            SetUp(model, state);
            RestoreBuilding();
            CalculateAreaRect();
            CacheFieldsInArea();
        }

        protected override void OnMakingCompleted()
        {
            RecalculateArea();
        }

        protected override void OnMoved()
        {
            RecalculateArea();
        }

        private void RecalculateArea()
        {
            CalculateAreaRect();
            CacheFieldsInArea();
        }

        /// <summary>
        /// The rectangle extends the footprint by the area size on every side. For example, a 2x2
        /// farm at (10,10) with area (3,3) gets origin (7,7) and size 8x8. Rect.Contains then
        /// accepts x from 7 up to, but not including, 15.
        /// </summary>
        private void CalculateAreaRect()
        {
            var width = Size.x + 2 * GetAreaSize().x;
            var height = Size.y + 2 * GetAreaSize().y;
            
            AreaRect = new Rect(state.field - GetAreaSize(), new Vector2(width, height));
        }

        /// <summary>
        /// AddTo ties the subscription to this component's lifetime. Only events whose position
        /// lies inside the current AreaRect are added.
        /// </summary>
        private void PrepareForEvents()
        {
            GameMB.GameBlackboardService.OnGrassGrowRequested
                .Where(IsInsideArea)
                .Subscribe(AddToFieldsInArea)
                .AddTo(this);
        }

        protected override void Register()
        {
            GameMB.BuildingsService.Register(this);
            RegisterStorage();
            UpdateWorkersIndicator();
        }

        protected override void Unregister()
        {
            GameMB.BuildingsService.Unregister(this);
        }
        
        protected override void OnPicked()
        {
            FarmPanel.Instance.Show(this);
        }

        public void ShowArea()
        {
            view.ShowArea(AreaRect);
            view.MarkFields(fieldsInArea);
        }
        
        public void HideArea()
        {
            view.HideArea();
            view.UnmarkFields(fieldsInArea);
        }
        
        /// <summary>
        /// Keeps only fields whose type is Grass at the moment of caching.
        /// </summary>
        private void CacheFieldsInArea()
        {
            fieldsInArea.Clear();
            ExecuteInBuildingArea(GetAreaSize(), f =>
            {
                var field = GameMB.MapService.Fields.Get(f);
                if (field.Type == FieldType.Grass)
                {
                    fieldsInArea.Add(field);
                }
            });
        }
        
        private void AddToFieldsInArea(Vector2Int field)
        {
            if (fieldsInArea.Contains(GameMB.MapService.GetField(field))) return;
            
            fieldsInArea.Add(GameMB.MapService.GetField(field));
        }
        
        /// <summary>
        /// For each cached field, all farmfields are searched for one at that position. Fields
        /// without a farmfield are skipped.
        /// </summary>
        public int CountSownFieldsInRange()
        {
            int sum = 0;
            foreach (var field in fieldsInArea)
            {
                Farmfield farmfield = GameMB.BuildingsService.Farmfields.Values.FirstOrDefault(f => f.state.field == field.Pos);
                if (farmfield != null && farmfield.IsSeeded())
                {
                    sum++;
                }
            }
            return sum;
        }
        
        public int CountPlownFieldsInRange()
        {
            int sum = 0;
            foreach (var field in fieldsInArea)
            {
                Farmfield farmfield = GameMB.BuildingsService.Farmfields.Values.FirstOrDefault(f => f.state.field == field.Pos);
                if (farmfield != null && farmfield.IsPlowed())
                {
                    sum++;
                }
            }
            return sum;
        }

        public int CountAllReaveleadFieldsInRange()
        {
            return fieldsInArea.Count(IsReaveleadField);
        }
        
        /// <summary>
        /// Glades never count. Otherwise a field counts when it is empty or holds a farmfield.
        /// </summary>
        private bool IsReaveleadField(Field field)
        {
            if (GameMB.GladesService.IsGlade(field.Pos))
            {
                return false;
            }

            return GameMB.MapService.IsFieldEmpty(field.Pos) || GameMB.MapService.GetObjectOn(field.Pos) is Farmfield;
        }

        protected override void UpdateWorkersIndicator()
        {
            view.ShowWorkers(state.finished &&
                             !state.isSleeping &&
                             CountWorkers() == 0);
        }

        protected override void OnSlowUpdate()
        {
            base.OnSlowUpdate();
            UpdateFieldsStatus();
        }
        
        /// <summary>
        /// Runs on every slow update and drives the no-fields icon.
        /// </summary>
        private void UpdateFieldsStatus()
        {
            HasFieldsNearby = HasAnyFieldsNearby();
            view.ShowFieldsStatus(HasFieldsNearby);
        }
        
        private bool HasAnyFieldsNearby()
        {
            foreach (var field in fieldsInArea)
            {
                if (field.Type == FieldType.Grass && GameMB.MapService.GetObjectOn(field.Pos) is Farmfield)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sends each assigned farmer its removal reaction, clears carts and disposes the storage.
        /// The state is unregistered only if the farm had been placed.
        /// </summary>
        protected override void OnRemoved()
        {
            base.OnRemoved();
            ClearWorkers();
            ClearCarts();
            DisposeStorage();
            if (state.placed)
            {
                GameMB.StateService.Unregister(state);
            }
        }

        private void DisposeStorage()
        {
            ProductionStorage.Dispose();
        }

        private void RegisterStorage()
        {
            ProductionStorage.Register();
        }
        
        private void ClearWorkers()
        {
            foreach (int worker in state.workers)
            {
                if (worker <= 0) continue;
                this.GetVillagerRole<Farmer>(worker).ReactToRemovedFarm();
            }
        }

        /// <summary>
        /// The rectangle is computed before it is shown, from the current state.field.
        /// </summary>
        protected override void OnPlacingStarted()
        {
            CalculateAreaRect();
            view.ShowArea(AreaRect);
            view.ShowPlacingStarted(this);
        }

        protected override void OnPlaced()
        {
            CalculateAreaRect();
            CacheFieldsInArea();
            view.HideArea();
            view.ShowPlaced();
        }

        protected override void RegisterState()
        {
            GameMB.StateService.Register(state);
        }

        /// <summary>
        /// The sum of the effect speed and the meta perk bonus is clamped to the settings limits.
        /// For example, 1.2 plus 0.3 with a maximum of 1.4 gives 1.4.
        /// </summary>
        public float GetPlantingRate()
        {
            return Mathf.Clamp(GameMB.StateService.Effects.plantingSpeed + MB.MetaStateService.Perks.farmingBonusRate,
                MB.Settings.minPlantingSpeed, MB.Settings.maxPlantingSpeed);
        }

        public float GetHarvestingRate()
        {
            return Mathf.Clamp(GameMB.StateService.Effects.harvestingSpeed + MB.MetaStateService.Perks.farmingBonusRate,
                MB.Settings.minHarvestingSpeed, MB.Settings.maxHarvestingSpeed);
        }
        
        /// <summary>
        /// Plowing shares the planting rate.
        /// </summary>
        public float GetPlowingRate()
        {
            return GetPlantingRate();
        }
        
        public void HarvestFinished(FarmfieldProductionState production)
        {
            DispatchProductionFinished(production);
            GameMB.StatsService.GoodProduced(production.Result);
            GameMB.ProductionService.GoodProduced(production.Result, model);
        }

        /// <summary>
        /// Returns the active recipe with the smallest lastPicked value. It does not change
        /// lastPicked itself.
        /// </summary>
        public RecipeState GetRandomRecipe()
        {
            return state.recipes[GetNextRecipeIndex()];
        }

        /// <summary>
        /// A recipe is skipped only if its lastPicked is strictly greater than the current best, so
        /// ties go to the later index. For example, active values 5, 3, 3 pick index 2. With no
        /// active recipe the result is -1, so at least one active recipe is a precondition.
        /// </summary>
        private int GetNextRecipeIndex()
        {
            int index = -1;
            float lastPickedTime = int.MaxValue;
            for (int i = 0; i < state.recipes.Count; i++)
            {
                var recipe = state.recipes[i];
                if (!recipe.active || recipe.lastPicked > lastPickedTime)
                {
                    continue;
                }

                index = i;
                lastPickedTime = recipe.lastPicked;
            }
            
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(index >= 0, $"Trying to create production in {this} but there is not enough goods for anything!");
            }
            return index;
        }

        public void SwitchProductionOf(RecipeState recipe)
        {
            recipe.active = !recipe.active;
        }

        public bool AnyRecipeActive()
        {
            return state.recipes.Any(r => r.active);
        }

        /// <summary>
        /// The idle check is suppressed entirely when the player turns off the idle farmers
        /// indicator.
        /// </summary>
        protected override bool IsBuildingIdle()
        {
            if (!MB.ClientPrefsService.IdleFarmersIndicatorEnabled.Value)
            {
                return false;
            }
            return base.IsBuildingIdle();
        }

        public override void UpdateProduction()
        {
        }
        
        /// <summary>
        /// The perk bonus widens both axes equally. For example, workArea (3,3) with bonusFarmArea
        /// 1 gives (4,4).
        /// </summary>
        public Vector2Int GetAreaSize()
        {
            return model.workArea + new Vector2Int(MB.MetaStateService.Perks.bonusFarmArea, MB.MetaStateService.Perks.bonusFarmArea);
        }
        
        private bool IsInsideArea(Vector2Int field)
        {
            return AreaRect.Contains(field);
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(productionStorage, out productionStorage);
            this.EnsureComponent(view, out view);
        }
    }
}
