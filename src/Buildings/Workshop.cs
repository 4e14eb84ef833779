/*
 * Runs a workshop building; SetUp binds the asset model and saved state and wires both storages
 * and the blight, so it must come first, and Restore adds RestoreBuilding. Each worker slot holds
 * at most one production, which takes the active, unlimited, startable recipe with the highest
 * priority and oldest pick time, draws one good per ingredient set from the ingredients storage,
 * and on finish stores the product times the multiplier. Optional rainpunk engines burn water and
 * apply or remove level perks when their levels change. GetBestGoodToObtain tells the ingredients
 * storage what to fetch next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings.UI;
using Rendania.Characters.Villagers;
using Rendania.Model;
using Rendania.Model.Effects;
using Rendania.Model.State;
using Rendania.Services;
using Rendania.WorldMap;
using UnityEngine;
using UnityEngine.Assertions;
using Assert = UnityEngine.Assertions.Assert;
using Villager = Rendania.Characters.Villagers.Villager;

namespace Rendania.Buildings {

[RequireComponent(typeof(WorkshopView), typeof(BuildingStorage))]
public class Workshop : ProductionBuilding {

    /// <summary>
    /// Highest ingredient priority searched; GetIngredientFromSet scans priorities from this down
    /// to 0, so options outside that range are never picked.
    /// </summary>
    public const int MaxPrio = 3;

    [SerializeField]
    BuildingStorage productionStorage;
    [SerializeField]
    BuildingIngredientsStorage ingredientsStorage;

    public WorkshopState state;
    public WorkshopModel model;
    public WorkshopView view;
    public BuildingBlight blight;

    public override BuildingState BuildingState => state;
    public override BuildingView BuildingView => view;
    public override BuildingModel BuildingModel => model;
    public override string Profession => model.profession.Name;
    public override int[] Workers => state.workers;
    public override WorkplaceModel[] Workplaces => model.workplaces;

    protected override ProductionBuildingView ProductionView => view;
    public override ProductionBuildingState ProductionBuildingState => state;
    public override BuildingStorage ProductionStorage => productionStorage;
    public override UpgradableBuildingState UpgradableState => state;
    public override UpgradableBuildingModel UpgradableModel => model;
    protected override bool ShouldShowEntrance => true;

    /// <summary>
    /// Reusable ingredient lists: Dispose returns a cleared list here, and GetIngredientsListFor
    /// takes one before allocating a new one.
    /// </summary>
    readonly Queue<List<Good>> listsPool = new();


    public void SetUp(WorkshopModel model, WorkshopState state) {
        this.model = model;
        this.state = state;
        this.ProductionStorage.SetUp(this, state.productionStorage, model.maxStorage);
        // The ingredients storage calls back into GetBestGoodToObtain to decide what to request.
        this.ingredientsStorage.SetUp(this, state.ingredientsStorage, GetBestGoodToObtain);
        this.blight.SetUp(this, state.blight);
    }

    public void Restore(WorkshopModel model, WorkshopState state) {
        SetUp(model, state);

        RestoreBuilding();
    }

    protected override void Register() {
        GameMB.BuildingsService.Register(this);
        RegisterStorage();
        UpdateWorkersIndicator();
    }

    protected override void UpdateWorkersIndicator() {
        // Workshop takes into consideration only main workers to show the indicator, 
        // because attached workers is downtime for the workshop, it's not working.
        view.ShowWorkers(state.finished && !state.isSleeping && CountWorkers() == 0);
    }

    /// <summary>
    /// True when some recipe is active, under its limit and has every ingredient set covered.
    /// </summary>
    public bool CanStartProduction() => HaveGoodsForAnyProduction();

    bool HaveGoodsForAnyProduction() {
        foreach (WorkshopRecipeState recip in state.recipes) {
            if (recip.active && !ReachedLimit(recip) && HasGoodsToStart(recip)) {
                return true;
            }
        }

        return false;
    }

    bool ReachedLimit(WorkshopRecipeState recipState) {
        if (recipState.limit == 0) return false;
        // Example: a limit of 20 with 15 in the main storage and 5 here gives 20, so the recipe
        // counts as limited.
        return GetCombinedStoredAmount(GetRecipeModel(recipState).producedGood.Name) >= recipState.limit;
    }

    int GetCombinedStoredAmount(string goodName)
        => GameMB.StorageService.GetStorage().GetAmount(goodName) + ProductionStorage.GetAmount(goodName);

    /// <summary>
    /// Do we have enough ingredients to start this recipe?
    /// </summary>
    public bool HasGoodsToStart(WorkshopRecipeState recipe) {
        // Every ingredient set needs at least one allowed option present in the ingredients
        // storage; a recipe with no sets passes.
        foreach (IngredientState[] stateArr in recipe.ingredients) {
            if (!HasAnyIngredientFrom(stateArr)) {
                return false;
            }
        }

        return true;
    }

    bool HasAnyIngredientFrom(IngredientState[] arr) {
        foreach (IngredientState ingState in arr) {
            if (ingState.allowed && state.ingredientsStorage.Contains(ingState.good)) {
                return true;
            }
        }

        return false;
    }

    public WorkshopRecipeModel GetRecipe(WorkshopProductionState production)
        => MB.Settings.GetWorkshopRecipe(production.recipe);

    public float GetProductionTime(WorkshopProductionState production)
        => GameMB.EffectsService.GetBuildingProductionTime(this, GetRecipe(production), GetRecipe(production).productionTime);

    /// <summary>
    /// Call only when CanStartProduction is true, because the recipe choice assumes a startable
    /// recipe exists. The new production fills the villager's slot but does not run until
    /// StartProduction.
    /// </summary>
    public WorkshopProductionState CreatePotentialProduction(Villager villager) {
        Assert.IsTrue(
            GetIndexOf(villager) >= 0,
            $"[{villager}] is trying to create new production but is not an active worker in {this}"
        );

        if (DebugModes.Assertions) {
            Assert.IsTrue(CanStartProduction());
            Assert.IsNull(
                state.production[GetIndexOf(villager)],
                $"[{villager}] is trying to create new production but his slot already has some production"
            );
        }

        WorkshopProductionState production = CreateProduction(villager);
        state.production[GetIndexOf(villager)] = production;
        return production;
    }

    public WorkshopProductionState CreateProduction(Villager villager)
        => CreateRandomPossibleProduction(villager);

    WorkshopProductionState CreateRandomPossibleProduction(Villager villager) {
        WorkshopRecipeState recipeState = state.recipes[GetNextRecipeIndex()];
        // Stamping the pick time makes recipes of the same priority take turns, because
        // GetNextRecipeIndex prefers the oldest stamp.
        recipeState.lastPicked = GameMB.GameTime;

        return CreateSharedProduction(GetRecipeModel(recipeState), recipeState, villager);
    }

    /// <summary>
    /// Among active, unlimited, startable recipes the highest prio wins; on equal prio the smallest
    /// lastPicked wins, and on equal stamps the later index. Example: prios 1, 2, 2 stamped 5, 9, 3
    /// give index 2. Returns -1 when none qualifies, so callers must check CanStartProduction
    /// first.
    /// </summary>
    int GetNextRecipeIndex() {
        int foundIndex = -1;
        int foundPrio = -1;
        float foundLastPicked = int.MaxValue;

        for (int i = 0; i < state.recipes.Count; i++) {
            WorkshopRecipeState recState = state.recipes[i];

            if (recState.active && !ReachedLimit(recState) && HasGoodsToStart(recState) && recState.prio >= foundPrio) {
                if (recState.prio == foundPrio && foundLastPicked < recState.lastPicked) continue;

                foundIndex = i;
                foundPrio = recState.prio;
                foundLastPicked = recState.lastPicked;
            }
        }

        if (DebugModes.Assertions) {
            Assert.IsTrue(
                foundIndex >= 0,
                $"Trying to create production in {this} but there is not enough goods for anything!"
            );
        }

        return foundIndex;
    }

    WorkshopProductionState CreateSharedProduction(WorkshopRecipeModel recipe, WorkshopRecipeState recipeState, Villager villager)
        => new() {
            worker = villager.Id,
            product = GetProduction(recipe.producedGood.ToGood(), recipe, false),
            ingredients = GetIngredientsListFor(recipeState),
            multiplier = GetProductionMultiplier(villager, 0f),
            recipe = recipe.Name
        };

    public WorkshopProductionState GetProductionFor(int villagerId)
        => state.production[GetIndexOf(villagerId)];

    public void StartProduction(WorkshopProductionState production) {
        if (DebugModes.Assertions) {
            Assert.IsNotNull(production);
            Assert.IsTrue(state.production.Contains(production));
        }

        // Starting stamps the current game time; UpdateProduction advances only started,
        // unfinished productions.
        production.SetAsStarted(GameMB.GameTime, GetRecipe(production).productionTime);
        state.production[GetIndexOf(production.worker)] = production;
        view.ShowProduction();
    }

    public void FinishProduction(WorkshopProductionState production) {
        if (DebugModes.Assertions) {
            Assert.IsNotNull(production);
            Assert.IsTrue(state.production.Contains(production));
        }

        // The ingredients are not returned here, unlike in ProductionBreaked; the output is the
        // product scaled by the multiplier computed when the production was created.
        Store(production.product * production.multiplier);
        DispatchProductionFinished(production);
        ProductionStopped(production);
    }

    void Store(Good good) {
        ProductionStorage.Store(good);

        GameMB.StatsService.GoodProduced(good); // for stats
        GameMB.ProductionService.GoodProduced(good, model);
    }

    public void ProductionBreaked(WorkshopProductionState production) {
        if (DebugModes.Assertions) {
            Assert.IsTrue(state.production.Contains(production));
        }

        // Must run before ProductionStopped, which clears and pools this same list.
        state.ingredientsStorage.Add(production.ingredients); // return the ingredients
        ProductionStopped(production);
    }

    /// <summary>
    /// Common procedure for finishing or breaking production
    /// </summary>
    void ProductionStopped(WorkshopProductionState production) {
        if (DebugModes.Assertions) {
            Assert.IsTrue(state.production.Contains(production));
        }

        // Pools the ingredient list and then frees the slot; the view stops only when no slot
        // holds a started production.
        Dispose(production);
        state.production[GetIndexOf(production)] = null;

        if (CountOngoingProductions() == 0) {
            view.StopProduction();
        }
    }

    protected override void Unregister() => GameMB.BuildingsService.Unregister(this);

    /// <summary>
    /// Workers are released and ingredients with positive amounts go back to the main storage
    /// before the state is unregistered and the storages disposed.
    /// </summary>
    protected override void OnRemoved() {
        base.OnRemoved();
        ClearWorkers();
        ClearCarts();
        ReturnIngredients();
        UnregisterState();
        DisposeStorage();
    }

    private void DisposeStorage() {
        ProductionStorage.Dispose();
        ingredientsStorage.Dispose();
    }

    private void RegisterStorage() {
        ProductionStorage.Register();
        ingredientsStorage.Register();
    }

    void ReturnIngredients() {
        foreach (KeyValuePair<string, int> pair in state.ingredientsStorage.goods) {
            if (pair.Value <= 0) continue;
            GameMB.StorageService.GetStorage().Store(new Good(pair));
        }
    }

    void UnregisterState() {
        // Unregistration happens only for buildings whose state is marked placed.
        if (state.placed) GameMB.StateService.Unregister(state);
    }

    void ClearWorkers() {
        foreach (int workerId in state.workers) {
            // Ids of zero or below mark empty workplaces.
            if (workerId <= 0) continue;
            this.GetVillagerRole<WorkshopWorker>(workerId).ReactToRemovedWorkplace();
        }
    }

    /// <summary>
    /// When picked
    /// </summary>
    protected override void OnPicked() {
        WorkshopPanel.Instance.Show(this);
        view.RequestArea(this);
    }

    /// <summary>
    /// When unpicked
    /// </summary>
    protected override void OnUnpick() => view.ReleaseArea(this);

    /// <summary>
    /// View updated
    /// </summary>
    protected override void OnPlacingStarted() => view.ShowPlacingStarted(this);

    /// <summary>
    /// View updated
    /// </summary>
    protected override void OnPlaced() => view.ShowPlaced(this);

    protected override void RegisterState() => GameMB.StateService.Register(state);

    int GetIndexOf(WorkshopProductionState productionState)
        => Array.IndexOf(state.production, productionState);

    /// <summary>
    /// Null slots and productions that were created but not started count as zero.
    /// </summary>
    int CountOngoingProductions()
        => state.production.Sum((p) => p is { WasStarted: true } ? 1 : 0);

    public WorkshopRecipeModel GetRecipeModel(RecipeState state)
        => MB.Settings.GetWorkshopRecipe(state.model);

    public WorkshopRecipeState GetRecipeState(WorkshopRecipeModel model)
        => this.state.recipes.First((r) => r.model == model.Name);

    /// <summary>
    /// Recipes with a local limit keep it; the others take the current global limit for their
    /// product and stay non-local.
    /// </summary>
    public void RefreshLimits() {
        foreach (WorkshopRecipeState recipe in state.recipes) {
            if (recipe.isLimitLocal) continue;
            ChangeLimitFor(recipe, GameMB.WorkshopsService.GetGlobalLimitFor(recipe.productName), false);
        }
    }

    /// <summary>
    /// WARNING: Set local to false if you want to use global for all workshops, set local to true if you want it only for this workshop.
    /// </summary>
    public void ChangeLimitFor(WorkshopRecipeState recipe, int amount, bool isLocalChange) {
        recipe.limit = amount;
        recipe.isLimitLocal = isLocalChange;
    }

    public void SwitchProductionOf(RecipeState recipe) {
        recipe.active = !recipe.active;
    }

    public void AddNewRecipe(WorkshopRecipeModel recipe) {
        state.recipes.Add(GameMB.RecipesService.CreateWorkshopRecipeState(recipe.Name));
    }

    public override void UpdateProduction() {
        foreach (WorkshopProductionState production in state.production) {
            // Skips empty slots and productions that are not started or are already finished.
            if (production is not { WasStarted: true, IsFinished: false }) continue;
            production.Update(
                GameMB.GameTime,
                GetProductionRate(production.recipe)
            );
        }
    }

    List<Good> GetIngredientsListFor(WorkshopRecipeState recipe) {
        // Pooled lists arrive empty; one good is added per ingredient set, in set order.
        List<Good> list = listsPool.Count > 0 ? listsPool.Dequeue() : new List<Good>(3);

        for (int i = 0; i < recipe.ingredients.Length; i++) {
            list.Add(GetIngredientFromSet(recipe, i));
        }

        return list;
    }

    /// <summary>
    /// Pick the best ingredient (according to priority), rotating through same priority ones. <br/>
    /// WARNING: Don't call while checking if we have enough goods for any recipe!! (changes last used index)
    /// </summary>
    Good GetIngredientFromSet(WorkshopRecipeState recipe, int setIndex) {
        // Example: with three options and option 1 picked last, j = 1..3 probes indices 2, 0, 1,
        // so the search starts after the last pick and tries it again last, for each priority from
        // 3 down to 0. Only allowed options present in the ingredients storage qualify, and the
        // index of the chosen option is saved for the next rotation.
        for (int prio = MaxPrio; prio >= 0; prio--) {
            for (int j = 1; j <= recipe.ingredients[setIndex].Length; j++) {
                int index = (j + GetLastPickedIngredientFor(recipe, setIndex)) % recipe.ingredients[setIndex].Length;
                IngredientState ingredient = recipe.ingredients[setIndex][index];

                if (!ingredient.allowed || ingredient.priority != prio) continue;
                if (!state.ingredientsStorage.Contains(ingredient.good)) continue;

                SetLastPickedIngredientFor(recipe, setIndex, index);
                return ingredient.good;
            }
        }

        // Reached when no allowed option with a priority from 0 to MaxPrio is in the ingredients
        // storage.
        throw new Exception($"Can't find ingredient for {recipe.model} on index {setIndex}");
    }

    int GetLastPickedIngredientFor(WorkshopRecipeState recipe, int setIndex) => recipe.lastIngredientsUsed[setIndex];

    void SetLastPickedIngredientFor(WorkshopRecipeState recipe, int setIndex, int picked)
        => recipe.lastIngredientsUsed[setIndex] = picked;

    void Dispose(WorkshopProductionState production) {
        // Enqueues the same list that is then cleared, so the pool holds empty lists; the
        // production drops its reference.
        listsPool.Enqueue(production.ingredients);
        production.ingredients.Clear();
        production.ingredients = null;
    }

    /// <summary>
    /// Blight applies only to workshops with cysts, and only while the conditions service reports
    /// blight as active.
    /// </summary>
    public override bool HasBlight() => model.cystsAmount > 0 && GameMB.ConditionsService.IsBlightActive();
    public override BuildingBlight GetBuildingBlight() => blight;

    protected override void OnSlowUpdate() {
        base.OnSlowUpdate();
        view.ShowLowWater(HasLowWater());
    }

    /// <summary>
    /// A level below the requested one appears when UpdateLevels switched the engines off for lack
    /// of water, or has not yet applied a new request.
    /// </summary>
    public bool HasLowWater() => HasRainpunk() && state.engines.Any((e) => e.level < e.requestedLevel);
    
    public int GetPressure() => state.engines.Sum((e) => e.level);
    
    public int GetRequestedPressure() => state.engines.Sum((e) => e.requestedLevel);
    
    public int GetMaxPressure() => model.rainpunk.engines.Sum((e) => e.maxLevel);

    /// <summary>
    /// Order matters: previous levels are saved before water and levels change so ApplyEffects can
    /// compare the two, and UpdateUsage runs before UpdateLevels so levels reflect whether water is
    /// left after this update's intake.
    /// </summary>
    public void UpdateEngines() {
        if (!HasRainpunk()) return;

        SavePrevState();
        UpdateUsage();
        UpdateLevels();
        ApplyEffects();
    }

    void SavePrevState() {
        foreach (RainpunkEngineState engine in state.engines) {
            engine.prevLevel = engine.level;
        }
    }

    /// <summary>
    /// Only when some engine requests power: while water left is positive it is drained by this
    /// frame's cost, and once it is at or below zero one unit is taken from the rainpunk service,
    /// if it has water, adding 1.
    /// </summary>
    void UpdateUsage() {
        if (!IsRequestingWater()) return;

        if (!HasToIntakeWater()) {
            UpdateWaterLeft();
        }

        if (HasToIntakeWater()) {
            TakeWater();
        }
    }

    void UpdateWaterLeft() => state.waterLeft -= CalculateWaterDeltaCost();

    void UpdateLevels() {
        foreach (RainpunkEngineState engine in state.engines) {
            // With no water left every engine is switched off; otherwise each runs at its
            // requested level.
            engine.level = HasToIntakeWater() ? 0 : engine.requestedLevel;
        }
    }

    void TakeWater() {
        if (!GameMB.RainpunkService.HasWater(model.rainpunk.water)) return;

        GameMB.RainpunkService.UseWater(this);
        state.waterLeft += 1;
    }

    bool HasToIntakeWater() => state.waterLeft <= 0f;

    /// <summary>
    /// Uses the engine levels from before this update's UpdateLevels. Example: one non-passive
    /// engine at level 2 with waterPerSec 0.1 and two ongoing productions costs 0.1 × 4 = 0.4 per
    /// second.
    /// </summary>
    float CalculateWaterDeltaCost()
        => Time.deltaTime * state.engines.Sum(GetEngineUsagePerSec);

    float GetEngineUsagePerSec(RainpunkEngineState engine)
        => model.GetEngineFor(engine.index).waterPerSec * GetEngineCurrentLevel(engine);

    /// <summary>
    /// Passive engines scale with the worker count and other types with ongoing productions; with
    /// no workers or productions the effective level is 0.
    /// </summary>
    int GetEngineCurrentLevel(RainpunkEngineState engine)
        => engine.level * (model.GetEngineFor(engine.index).type == EngineType.Passive
            ? CountWorkers()
            : CountOngoingProductions());

    public int SumEnginesCurrentLevels() => state.engines.Sum(GetEngineCurrentLevel);

    bool IsRequestingWater() => state.engines.Any((es) => es.requestedLevel > 0);

    void ApplyEffects() {
        foreach (RainpunkEngineState engine in state.engines) {
            ApplyEffectsFor(engine.index, engine.level, engine.prevLevel);
        }
    }

    void ApplyEffectsFor(int index, int current, int prev) {
        // Perks of levels crossed upward are applied and perks of levels crossed downward are
        // removed. Example: prev 1 and current 3 apply levels 2 and 3; going back from 3 to 1
        // removes the same two.
        if (current == prev) return;

        foreach (RainpunkEngineLevel level in model.GetRainpunkLevelsFor(index)) {
            if (level.level > prev && level.level <= current) {
                level.perk.Apply(this);
            }

            if (level.level <= prev && level.level > current) {
                level.perk.Remove(this);
            }
        }
    }

    public WaterModel GetWaterType() => model.rainpunk.water;

    public override bool CanBeDestroyedByRandomEffects()
        => base.CanBeDestroyedByRandomEffects() && !state.rainpunkUnlocked;

    public bool HasRainpunk() => model.rainpunk != null;

    public void UnlockRainpunk() {
        // Takes the unlock price from the main storage; once unlocked, random effects can no
        // longer destroy the building.
        GameMB.StorageService.Main.Remove(model.rainpunk.unlockPrice.ToGood());
        state.rainpunkUnlocked = true;
    }

    /// <summary>
    /// Scans active recipes in list order and returns a request for the first allowed ingredient
    /// held here in less than its good amount, fetched from a local storage found near
    /// EntranceCenter. The amount is that storage's limited amount capped at maxCapacity, e.g. 8
    /// available with a capacity of 5 requests 5. A sleeping workshop, or no match, gives
    /// GoodRequest.None.
    /// </summary>
    public GoodRequest GetBestGoodToObtain(int maxCapacity) {
        if (state.isSleeping) return GoodRequest.None;

        foreach (WorkshopRecipeState recState in state.recipes) {
            if (!recState.active) continue;

            foreach (IngredientState[] ingStateArr in recState.ingredients) {
                foreach (IngredientState ingState in ingStateArr) {
                    if (!ingState.allowed || state.ingredientsStorage.GetAmount(ingState.good.name) >= ingState.good.amount) {
                        continue;
                    }

                    IStorage storage = GameMB.StorageService.GetLocalStorageWith(ingState.good.name, EntranceCenter, true);
                    if (storage != null) {
                        return new GoodRequest(
                            ingState.good.name,
                            Mathf.Min(storage.GetAmountWithLimit(ingState.good.name), maxCapacity),
                            storage.Owner.Id,
                            Id
                        );
                    }
                }
            }
        }

        return GoodRequest.None;
    }

    protected override void EditorSetUp() {
        base.EditorSetUp();
        this.EnsureComponent(productionStorage, out productionStorage);
        this.EnsureComponent(ingredientsStorage, out ingredientsStorage);
        this.EnsureComponent(view, out view);
        this.EnsureComponent(blight, out blight);
    }
}

}
