/*
 * Runs a blight post as a production building in which each worker owns one slot of
 * state.production. A worker picks a recipe whose ingredients are in the post's own ingredients
 * storage and whose product is under the storage limit, and the product goes straight to main
 * storage. A production moves through CreatePotentialProduction, StartProduction and
 * UpdateProduction ticks, then FinishProduction or ProductionBreaked. Both of those end in
 * ProductionStopped, which frees the slot and pools the ingredient list. GetBestGoodToObtain tells
 * the ingredients storage what to fetch from main storage.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings.Orders;
using Rendania.Buildings.UI;
using Rendania.Characters.Villagers;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Services;
using Rendania.WorldMap;
using UnityEngine;
using UnityEngine.Assertions;
using static Rendania.Buildings.SpecialBuildingState;

namespace Rendania.Buildings
{
    [RequireComponent(typeof(BlightPostView), typeof(BuildingStorage))]
    public class BlightPost : ProductionBuilding
    {
        [SerializeField] BuildingIngredientsStorage ingredientsStorage;

        public BlightPostState state;
        public BlightPostModel model;
        public BlightPostView view;
        
        public override BuildingState BuildingState => state;
        public override BuildingView BuildingView => view;
        public override BuildingModel BuildingModel => model;
        public override string Profession => model.profession.Name;
        public override int[] Workers => state.workers;
        public override WorkplaceModel[] Workplaces => model.workplaces;
        protected override ProductionBuildingView ProductionView => view;
        public override ProductionBuildingState ProductionBuildingState => state;
        public override UpgradableBuildingState UpgradableState => state;
        public override UpgradableBuildingModel UpgradableModel => model;

        /// <summary>
        /// Highest ingredient priority. GetIngredientFromSet scans priorities from this value down
        /// to 0.
        /// </summary>
        int MaxPrio => 3;

        public void SetUp(BlightPostModel model, BlightPostState state)
        {
            this.model = model;
            this.state = state;
            // The ingredients storage receives GetBestGoodToObtain as the callback it uses to
            // decide what to request next.
            ingredientsStorage.SetUp(this, state.ingredientsStorage, GetBestGoodToObtain);
        }

        public void Restore(BlightPostModel model, BlightPostState state)
        {
            SetUp(model, state);
            RestoreBuilding();
        }

        protected override void Register()
        {
            GameMB.BuildingsService.Register(this);
            RegisterStorage();
            UpdateWorkersIndicator();
        }

        protected override void UpdateWorkersIndicator()
        {
            // The missing-workers marker shows only for a finished, awake post with no workers at
            // all.
            view.ShowWorkers(state.finished && !state.isSleeping && CountWorkers() == 0);
        }

        public bool CanStartProduction()
        {
            return HaveGoodsForAnyProduction();
        }

        bool HaveGoodsForAnyProduction()
        {
            foreach (var recipState in state.recipes)
            {
                if (recipState.active && !ReachedLimit(recipState) && HasGoodsToStart(recipState)) 
                    return true;
            }

            return false;
        }

        /// <summary>
        /// A limit of 0 means unlimited. Otherwise a recipe is blocked once its product's stored
        /// amount reaches the limit: with a limit of 20, 20 stored blocks it and 19 does not.
        /// </summary>
        bool ReachedLimit(BlightPostRecipeState recipState)
        {
            if (GameMB.BlightService.GetBlightPostLimit() == 0)
                return false;

            return GetCombinedStoredAmount(GetRecipeModel(recipState).producedGood.Name) >= GameMB.BlightService.GetBlightPostLimit();
        }

        /// <summary>
        /// Counts the good in the storage returned by the storage service, not in this building's
        /// own ingredient storage.
        /// </summary>
        int GetCombinedStoredAmount(string goodName)
        {
            return GameMB.StorageService.GetStorage().GetAmount(goodName);

        }

        /// <summary>
        /// Each entry of recipe.ingredients is one ingredient set. The recipe can start only if
        /// every set has at least one allowed good present in the ingredients storage.
        /// </summary>
        public bool HasGoodsToStart(BlightPostRecipeState recipe)
        {
            foreach (var ingredient in recipe.ingredients)
            {
                if (!HasAnyIngredientFrom(ingredient))
                    return false;
            }

            return true;
        }

        bool HasAnyIngredientFrom(IngredientState[] arr)
        {
            foreach (var ing in arr)
            {
                if (ing.allowed && state.ingredientsStorage.Contains(ing.good))
                    return true;
            }

            return false;
        }

        public BlightPostRecipeModel GetRecipe(BlightPostProductionState production)
        {
            return MB.Settings.GetBlightPostRecipe(production.recipe);
        }

        public float GetProductionTime(BlightPostProductionState production)
        {
            return GameMB.EffectsService.GetBuildingProductionTime(this, GetRecipe(production),
                GetRecipe(production).productionTime);
        }

        /// <summary>
        /// The villager must be an active worker whose slot is empty. The new production is put in
        /// that slot but stays unstarted until StartProduction.
        /// </summary>
        public BlightPostProductionState CreatePotentialProduction(Villager villager)
        {
            Assert.IsTrue(GetIndexOf(villager) >= 0, $"[{villager}] is trying to create new production but is not an active worker in {this}");

            if (DebugModes.Assertions)
            {
                Assert.IsTrue(CanStartProduction());
                Assert.IsNull(state.production[GetIndexOf(villager)],
                    $"[{villager}] is trying to create new production but his slot already has some production");
            }

            var prod = CreateProduction(villager);
            state.production[GetIndexOf(villager)] = prod;
            return prod;
        }

        public BlightPostProductionState CreateProduction(Villager villager)
        {
            return CreateRandomPossibleProduction(villager);
        }

        /// <summary>
        /// Recipe index where the next search begins, so recipes take turns instead of the first
        /// match always winning.
        /// </summary>
        int nextRecipeIndex;

        /// <summary>
        /// Checks each recipe once, starting at nextRecipeIndex and wrapping around. With 3 recipes
        /// and nextRecipeIndex 2, it checks 2, 0, 1; picking 0 makes the next search start at 1. It
        /// throws when nothing qualifies or the list is empty, so check CanStartProduction first.
        /// </summary>
        BlightPostProductionState CreateRandomPossibleProduction(Villager villager)
        {
            for (int i = 0; i < state.recipes.Count; i++)
            {
                int index = (nextRecipeIndex + i) % state.recipes.Count;

                if (state.recipes[index].active && !ReachedLimit(state.recipes[index]) && HasGoodsToStart(state.recipes[index])) 
                {
                    nextRecipeIndex = index + 1;
                    return CreateSharedProduction(GetRecipeModel(state.recipes[index]), villager);
                }
            }

            throw new System.Exception($"Trying to create production in {this} but there is not enough goods for anything!");
        }

        /// <summary>
        /// Ingredients are chosen here, which advances each set's round-robin pointer. The worker's
        /// multiplier is captured now and applied to the product in FinishProduction.
        /// </summary>
        BlightPostProductionState CreateSharedProduction(BlightPostRecipeModel recipe, Villager villager)
        {
            return new BlightPostProductionState
            {
                worker = villager.Id,
                product = GetProduction(recipe.producedGood.ToGood(), recipe, false),
                ingredients = GetIngredientsListFor(GetRecipeState(recipe)),

                multiplier = GetProductionMultiplier(villager),
                recipe = recipe.Name
            };
        }

        public BlightPostProductionState GetProductionFor(int villagerId)
        {
            return state.production[GetIndexOf(villagerId)];
        }

        /// <summary>
        /// The production must already occupy a slot from CreatePotentialProduction. It is written
        /// back to the worker's slot and the view switches to its producing look.
        /// </summary>
        public void StartProduction(BlightPostProductionState production)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsNotNull(production);
                Assert.IsTrue(state.production.Contains(production));
            }

            production.SetAsStarted(GameMB.GameTime, GetRecipe(production).productionTime);
            state.production[GetIndexOf(production.worker)] = production;

            view.ShowProduction();
        }

        /// <summary>
        /// The product is scaled by the stored multiplier before it goes to main storage. Listeners
        /// are notified, and then the slot is freed.
        /// </summary>
        public void FinishProduction(BlightPostProductionState production)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsNotNull(production);
                Assert.IsTrue(state.production.Contains(production));
            }

            Store(production.product * production.multiplier);
            DispatchProductionFinished(production);
            ProductionStopped(production);
        }

        /// <summary>
        /// Each stored good is also reported to the stats service and to the production service
        /// under this post's model.
        /// </summary>
        void Store(Good good)
        {
            GameMB.StorageService.Main.Store(good);
            GameMB.StatsService.GoodProduced(good);
            GameMB.ProductionService.GoodProduced(good, model);
        }

        /// <summary>
        /// An interrupted production gives its chosen ingredients back to the ingredients storage
        /// before its slot is freed.
        /// </summary>
        public void ProductionBreaked(BlightPostProductionState production)
        {
            if (DebugModes.Assertions)
                Assert.IsTrue(state.production.Contains(production));

            state.ingredientsStorage.Add(production.ingredients);
            ProductionStopped(production);
        }

        /// <summary>
        /// The slot is found by reference. The ingredient list goes back to the pool, and the
        /// producing look ends only when no slot holds a started production.
        /// </summary>
        void ProductionStopped(BlightPostProductionState production)
        {
            if (DebugModes.Assertions)
                Assert.IsTrue(state.production.Contains(production));

            Dispose(production);
            state.production[GetIndexOf(production)] = null;

            if (CountOngoingProductions() == 0)
                view.StopProduction();
        }

        protected override void Unregister()
        {
            GameMB.BuildingsService.Unregister(this);
        }

        protected override void OnRemoved()
        {
            base.OnRemoved();
            ClearWorkers();
            ClearCarts();
            ReturnIngredients();
            UnregisterState();
            DisposeStorage();
        }
        void DisposeStorage()
        {
            ingredientsStorage.Dispose();
        }

        void RegisterStorage()
        {
            ingredientsStorage.Register();
        }

        /// <summary>
        /// Only positive amounts are moved to storage. The ingredients storage itself is not
        /// emptied here.
        /// </summary>
        void ReturnIngredients()
        {
            foreach (var item in state.ingredientsStorage.goods)
            {
                if (item.Value > 0)
                    GameMB.StorageService.GetStorage().Store(new Good(item));
            }
        }

        void UnregisterState()
        {
            if (state.placed)
                GameMB.StateService.Unregister(state);
        }

        /// <summary>
        /// Worker ids above 0 mark occupied slots. Each such worker is told, as a BlightFighter,
        /// that its workplace is gone.
        /// </summary>
        void ClearWorkers()
        {
            foreach (var worker in state.workers)
            {
                if (worker > 0)
                    this.GetVillagerRole<BlightFighter>(worker).ReactToRemovedWorkplace();
            }
        }

        protected override void OnPicked()
        {
            base.OnPicked();
            BlightPostPanel.Instance.Show(this);
        }

        protected override void OnPlacingStarted()
        {
            view.ShowPlacingStarted(this);
        }

        protected override void OnPlaced()
        {
            view.ShowPlaced();
        }

        protected override void RegisterState()
        {
            GameMB.StateService.Register(state);
        }

        /// <summary>
        /// Matches by reference and returns -1 when the production sits in no slot.
        /// </summary>
        int GetIndexOf(BlightPostProductionState productionState)
        {
            return System.Array.IndexOf(state.production, productionState);
        }

        int CountOngoingProductions()
        {
            // Counts only started productions, so created but unstarted ones do not keep the view
            // in producing mode.
            return state.production.Sum(p => p != null && p.WasStarted ? 1 : 0);
        }

        public BlightPostRecipeModel GetRecipeModel(RecipeState state)
        {
            return MB.Settings.GetBlightPostRecipe(state.model);
        }

        public BlightPostRecipeState GetRecipeState(BlightPostRecipeModel model)
        {
            // First throws when no recipe state has this model's name.
            return state.recipes.First(r => r.model == model.Name);
        }

        public void SwitchProductionOf(RecipeState recipe)
        {
            recipe.active = !recipe.active;
        }

        public void AddNewRecipe(BlightPostRecipeModel recipe)
        {
            state.recipes.Add(GameMB.RecipesService.CreateBlightPostRecipeState(recipe.Name));
        }

        /// <summary>
        /// Advances only started, unfinished productions, at the rate for each one's recipe name.
        /// Empty slots are skipped.
        /// </summary>
        public override void UpdateProduction()
        {
            foreach (var prod in state.production)
            {
                if (prod == null || !prod.WasStarted || prod.IsFinished)
                    continue;

                prod.Update(GameMB.GameTime, GetProductionRate(prod.recipe));
            }
        }

        /// <summary>
        /// Pool of ingredient lists: Dispose returns lists here, and GetIngredientsListFor takes
        /// from it before allocating a new one.
        /// </summary>
        readonly Queue<List<Good>> listsPool = new Queue<List<Good>>();

        /// <summary>
        /// Adds one chosen good per ingredient set, in set order.
        /// </summary>
        List<Good> GetIngredientsListFor(BlightPostRecipeState recipe)
        {
            var list = listsPool.Count > 0 ? listsPool.Dequeue() : new List<Good>(3);

            for (var i = 0; i < recipe.ingredients.Length; i++)
                list.Add(GetIngredientFromSet(recipe, i));

            return list;
        }

        /// <summary>
        /// Tries priorities from MaxPrio down to 0. Within each priority it starts just after the
        /// last index picked for this set and wraps around. For a set of 3 with last pick 1,
        /// indices 2, 0, 1 are checked. It throws if no allowed good with a priority in that range
        /// is in storage.
        /// </summary>
        Good GetIngredientFromSet(BlightPostRecipeState recipe, int setIndex)
        {
            for (int priority = MaxPrio; priority >= 0; priority--)
                for (int i = 1; i <= recipe.ingredients[setIndex].Length; i++)   // round robin
                {
                    int index = (i + GetLastPickedIngredientFor(recipe, setIndex)) % recipe.ingredients[setIndex].Length;
                    var ing = recipe.ingredients[setIndex][index];
                    if (ing.allowed && ing.priority == priority && state.ingredientsStorage.Contains(ing.good))
                    {
                        SetLastPickedIngredientFor(recipe, setIndex, index);
                        return ing.good;
                    }
                }

            throw new System.Exception($"Can't find ingredient for {recipe.model} on index {setIndex}");
        }

        /// <summary>
        /// lastIngredientsUsed holds one index per ingredient set of the recipe.
        /// </summary>
        int GetLastPickedIngredientFor(BlightPostRecipeState recipe, int setIndex)
        {
            return recipe.lastIngredientsUsed[setIndex];
        }

        void SetLastPickedIngredientFor(BlightPostRecipeState recipe, int setIndex, int picked)
        {
            recipe.lastIngredientsUsed[setIndex] = picked;
        }

        /// <summary>
        /// The same list object is queued and then cleared. The production drops its reference so
        /// it no longer shares the pooled list.
        /// </summary>
        void Dispose(BlightPostProductionState production)
        {
            listsPool.Enqueue(production.ingredients);
            production.ingredients.Clear();
            production.ingredients = null;
        }

        protected override void OnSlowUpdate()
        {
            base.OnSlowUpdate();

            // Shows each post's share of the fuel in main storage, for example 10 fuel with 4
            // posts shows 10 / 4.
            view.ShowStorage(GameMB.StorageService.Main.GetAmount(MB.Settings.blightConfig.blightPostFuel.Name) /
                             GameMB.BuildingsService.BlightPosts.Count);
        }

        /// <summary>
        /// A sleeping post requests nothing. Otherwise it returns the first allowed ingredient,
        /// over active recipes in order, whose local amount is below its good amount and of which
        /// main storage has at least 1. The request size is the smaller of the stored amount and
        /// maxCapacity: needing 5 with 3 held, 40 stored and capacity 10 requests 10.
        /// </summary>
        public GoodRequest GetBestGoodToObtain(int maxCapacity)
        {
            if (state.isSleeping)
                return GoodRequest.None;

            foreach (var recip in state.recipes)
            {
                if (!recip.active)
                    continue;

                foreach (var ingSet in recip.ingredients)
                {
                    foreach (var ing in ingSet)
                    {
                        if (!ing.allowed)
                            continue;

                        if (state.ingredientsStorage.GetAmount(ing.good.name) >= ing.good.amount)
                            continue;

                        if (GameMB.StorageService.Main.IsAvailable(ing.good.name, 1))
                        {
                            return new GoodRequest(ing.good.name,
                                Mathf.Min(GameMB.StorageService.GetAmount(ing.good.name), maxCapacity),
                                GameMB.StorageService.Main.Id,
                                Id);
                        }
                    }
                }
            }

            return GoodRequest.None;
        }

        #region Editor

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(view, out view);
            this.EnsureComponent(ingredientsStorage, out ingredientsStorage);
        }
        #endregion
    }
}
