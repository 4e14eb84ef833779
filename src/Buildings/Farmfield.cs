/*
 * Runs one farm field through the calendar. A Farm's villager plants a recipe during Drizzle, the
 * crop shows as ready when Clearance begins, and a harvest hands the stored production to the
 * Farm. Storm or a blackboard wither request clears the crop and the plowed bonus. FarmfieldState
 * holds the game data (worker id, plowed flag, current production), and IsSeeded simply checks
 * whether a production is stored. FarmfieldView mirrors that data. SetUp must run before Restore
 * or Place, since both read state to rebuild the view. The season and wither subscriptions are
 * made on registration and bound to this component's lifetime through AddTo.
 */
using Cysharp.Threading.Tasks;
using Rendania.Characters.Villagers;
using Rendania.Model;
using Rendania.Services;
using Newtonsoft.Json;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;
using Season = Rendania.Model.Season;

namespace Rendania.Buildings
{
    public class Farmfield : Building
    {
        public FarmfieldState state;
        public FarmfieldModel model;
        public FarmfieldView view;

        public override BuildingState BuildingState => state;
        public override BuildingView BuildingView => view;
        public override BuildingModel BuildingModel => model;

        [SerializeField]
        private Color fieldHighlightColor;

        /// <summary>
        /// Only stores the references, with no view or registration work, so Restore or Place must
        /// follow before the field is usable.
        /// </summary>
        public void SetUp(FarmfieldModel model, FarmfieldState state)
        {
            this.model = model;
            this.state = state;
        }

        /// <summary>
        /// Loading path: assigns the data, runs the base restore, then rebuilds the plant and
        /// plowed visuals from the saved state.
        /// </summary>
        public void Restore(FarmfieldModel model, FarmfieldState state)
        {
            SetUp(model, state);
            RestoreBuilding();
            RestoreView();
        }

        /// <summary>
        /// Placement path for a field already set up: it sets the position, then finishes placing,
        /// then syncs the view with state.
        /// </summary>
        public void Place(Vector3 pos)
        {
            SetPosition(pos);
            ManualPlacingFinished();
            RestoreView();
        }

        protected override void Register()
        {
            GameMB.BuildingsService.Register(this);
            PrepareForEvents();
        }

        private void PrepareForEvents()
        {
            GameMB.CalendarService
                  .OnSeasonChanged
                  .Subscribe(OnSeasonChanged)
                  .AddTo(this);
            GameMB.GameBlackboardService
                  .OnCropsWitherRequested
                  .Subscribe(Wither)
                  .AddTo(this);
        }

        protected override void Unregister()
        {
            GameMB.BuildingsService.Unregister(this);
        }

        /// <summary>
        /// A field holds at most one worker, with 0 meaning none. The check only runs when
        /// DebugModes.Assertions is on, and otherwise the new id simply replaces the old one.
        /// </summary>
        public void SetWorker(int workerId)
        {
            if (DebugModes.Assertions) Assert.AreEqual(0, state.currentWorker, $"Worker {workerId} want to work on {this} but {state.currentWorker} already works there!");
            state.currentWorker = workerId;
        }


        /// <summary>
        /// Resets to 0 whatever id is passed, unless assertions are enabled.
        /// </summary>
        public void ClearWorker(int workerId)
        {
            if (DebugModes.Assertions) Assert.AreEqual(workerId, state.currentWorker, $"Worker {workerId} want to stop working on {this} but {state.currentWorker} works there, not him!");
            state.currentWorker = 0;
        }


        /// <summary>
        /// After this the field counts as seeded. It is expected only during Drizzle on an empty
        /// field.
        /// </summary>
        public void Plant(Farm farm, FarmRecipeModel recip, Villager villager)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsFalse(IsSeeded());
                Assert.IsNotNull(recip);
                Assert.IsTrue(GameMB.CalendarService.Season == Season.Drizzle);
            }

            state.production = CreateProduction(farm, recip, villager);
        }


        /// <summary>
        /// Product and multiplier are computed once here through EffectsService and stored, so
        /// plowing the field later does not change this crop's multiplier.
        /// </summary>
        private FarmfieldProductionState CreateProduction(Farm farm, FarmRecipeModel recip, Villager villager)
        {
            return new FarmfieldProductionState
                   {
                       farmModel = farm.model.Name,
                       recipe = recip.Name,
                       product = GameMB.EffectsService.GetProduction(farm, recip.producedGood.ToGood(), recip),
                       multiplier = GameMB.EffectsService.GetProductionMultiplier(farm, villager, GetPlowingFactor(farm)),
                   };
        }

        /// <summary>
        /// Example: an unplowed field passes 0, while a plowed one passes the farm model's
        /// plowingExtraProductionChance on to the multiplier calculation.
        /// </summary>
        private float GetPlowingFactor(Farm farm)
        {
            if (!IsPlowed()) return 0;
            return farm.model.plowingExtraProductionChance;
        }


        public void ShowPlanting(FarmRecipeModel recipe)
        {
            view.SetUpPlant(recipe);
            view.ShowPlanting();
        }


        public void PlantingBreaked()
        {
            view.PlantingBreaked();
        }


        public void ShowHarvesting()
        {
            view.ShowHarvesting();
        }


        /// <summary>
        /// Harvest expects Clearance, so outside that season an interrupted harvest shows withering
        /// instead of returning to the ready look.
        /// </summary>
        public void HarvestingBreaked()
        {
            if (GameMB.CalendarService.Season == Season.Clearance)
                view.HarvestingBreaked();
            else
                view.ShowWithering();
        }


        /// <summary>
        /// The worker id is written into the production before the Farm receives it. The field is
        /// emptied afterwards so it reads as unseeded again.
        /// </summary>
        public void Harvest(int villager, Farm farm)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(GameMB.CalendarService.Season == Season.Clearance);
            }

            state.production.worker = villager;
            farm.HarvestFinished(state.production);
            state.production = null;
        }


        /// <summary>
        /// Clearance makes seeded crops show as ready through OnDrizzleStarted and withers empty
        /// fields. Storm removes plowing and withers any crop still growing. Drizzle itself
        /// triggers nothing here.
        /// </summary>
        public void OnSeasonChanged(Season season)
        {
            if (season == Season.Clearance) OnDrizzleStarted();
            if (season == Season.Clearance && !IsSeeded()) Wither();
            if (season == Season.Storm) OnStormStarted();
        }

        private void OnDrizzleStarted()
        {
            Grow();
        }

        private void ClearPlowedEffect()
        {
            state.isPlowed = false;
            view.ShowPlowed(false);
        }

        private void Grow()
        {
            if (!IsSeeded()) return;
            view.ShowPlantReady();
        }


        private void OnStormStarted()
        {
            ClearPlowedEffect();

            if (IsSeeded()) Wither();
        }

        /// <summary>
        /// Also reached from the blackboard wither request, so it can run on an unseeded field,
        /// where the view's null-checked plant call does nothing.
        /// </summary>
        private void Wither()
        {
            ClearPlowedEffect();
            state.production = null;
            view.ShowWithering();
        }

        public void Plow()
        {
            state.isPlowed = true;
            view.ShowPlowed(true);
        }


        public bool IsSeeded() => state.production != null;
        public bool IsPlowed() => state.isPlowed;

        public override void PlayPlacedSound() => MB.SoundsManager.Play3DSoundEffect(Sounds.FarmFieldPlaced, Position);

        /// <summary>
        /// A farmer still assigned is told to react first. The state is unregistered only if the
        /// field was placed.
        /// </summary>
        protected override void OnRemoved()
        {
            RemoveWorker();
            if (state.placed) GameMB.StateService.Unregister(state);
        }


        private void RemoveWorker()
        {
            if (state.currentWorker > 0) GetVillagerRole<Farmer>(state.currentWorker).ReactToRemovedFarmfield();
        }

        protected override void OnPicked()
        {
            UI.SimplePanel.Instance.Show(this);
        }

        protected override void OnPlacingStarted()
        {
            view.ShowPlacingStarted(this);
        }

        protected override void OnPlaced()
        {
            GameMB.MapService.Fields.Get(Field).Mark(fieldHighlightColor, false);
            view.ShowPlaced();
        }

        protected override void RegisterState()
        {
            GameMB.StateService.Register(state);
        }

        public FarmRecipeModel GetRecipe()
        {
            if (DebugModes.Assertions) Assert.IsTrue(IsSeeded());
            return Settings.GetFarmRecipe(state.production.recipe);
        }

        private void RestoreView()
        {
            RestorePlantView();
            RestorePlowedEffect();
        }

        private void RestorePlowedEffect()
        {
            view.ShowPlowed(state.isPlowed);
        }

        /// <summary>
        /// Seasons other than Drizzle and Clearance leave the plant set up but make no animation
        /// call.
        /// </summary>
        private void RestorePlantView()
        {
            if (!IsSeeded()) return;
            view.SetUpPlant(GetRecipe());

            if (GameMB.CalendarService.Season == Season.Drizzle)
                view.ShowPlanting();
            if (GameMB.CalendarService.Season == Season.Clearance)
                view.ShowPlantReady();
        }

        /// <summary>
        /// Finished fields can be picked only in building destruction mode; unfinished ones can
        /// always be picked.
        /// </summary>
        public override bool CanBePicked()
            => GameMB.ModeService.BuildingDestructionMode.Value || !state.finished;
    }


    /// <summary>
    /// Save data for a field. The private constructor serves Json deserialization, and the public
    /// one creates new fields.
    /// </summary>
    [Serializable]
    public class FarmfieldState : BuildingState
    {
        public int currentWorker;
        public bool isPlowed;
        public FarmfieldProductionState production;

        [JsonConstructor]
        private FarmfieldState()
        {
        }

        public FarmfieldState(FarmfieldModel model, int id, int rotation, Good[] requiredGoods)
            : base(model, id, rotation, requiredGoods)
        {
        }
    }

    public class FarmfieldProductionState : ProductionState
    {
        public Good product;
        public string farmModel;

        /// <summary>
        /// Final yield: the product scaled by the multiplier fixed at planting.
        /// </summary>
        public Good Result => product * multiplier;
    }
}
