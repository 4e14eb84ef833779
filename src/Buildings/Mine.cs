/*
 * Runs a mine building, whose output depends on the ore deposits under its footprint. Each worker
 * slot holds at most one production. CreateNewProduction picks a random recipe that still has ore
 * charges left, StartProduction starts its timer, and UpdateProduction advances it.
 * FinishProduction spends a charge, stores the goods and clears the slot. Ore under the mine is
 * cached on first use and recalculated when the mine moves. On removal or upgrade, ore with no
 * usable charges or locked extra charges is cleared. Placement is allowed only where the footprint
 * covers ore that some recipe can gather.
 */
using System;
using System.Linq;
using Rendania.Buildings.UI;
using Rendania.Characters.Villagers;
using Rendania.MapObjects;
using Rendania.Model;
using Rendania.View;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Buildings
{
    [RequireComponent(typeof(MineView), typeof(BuildingStorage))]
    public class Mine : ProductionBuilding
    {
        [SerializeField] BuildingStorage storage;

        public MineState state;
        public MineModel model;
        public MineView view;

        /// <summary>
        /// Cache filled by GetOreUnderMine; null means it has not been computed yet.
        /// </summary>
        Ore[] oreUnderMine;

        public override BuildingState BuildingState => state;
        public override BuildingView BuildingView => view;
        public override BuildingModel BuildingModel => model;
        public override UpgradableBuildingState UpgradableState => state;
        public override UpgradableBuildingModel UpgradableModel => model;
        /// <summary>
        /// Upgrades are offered only once the meta perk unlocking mine upgrades is owned.
        /// </summary>
        public override bool HasUpgrades => MB.MetaPerksService.AreMineUpgradesUnlocked();
        public override string Profession => model.profession.Name;
        public override int[] Workers => state.workers;
        public override WorkplaceModel[] Workplaces => model.workplaces;
        protected override ProductionBuildingView ProductionView => view;
        public override BuildingStorage ProductionStorage => storage;
        public override ProductionBuildingState ProductionBuildingState => state;

        /// <summary>
        /// Must run before the storage is used: it binds the storage to the state's goods
        /// collection and caps it at the model's maxProductionStorage.
        /// </summary>
        public void SetUp(MineModel model, MineState state)
        {
            this.model = model;
            this.state = state;

            ProductionStorage.SetUp(this, state.storage, model.maxProductionStorage);
        }

        public void Restore(MineModel model, MineState state)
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

        /// <summary>
        /// The missing-workers marker shows only for a finished, awake mine with no assigned
        /// workers.
        /// </summary>
        protected override void UpdateWorkersIndicator()
        {
            view.ShowWorkers(state.finished && !state.isSleeping && CountWorkers() == 0);
        }

        public bool CanStartProduction()
        {
            return state.recipes.Any(CanStartProductionOf);
        }

        /// <summary>
        /// Each slot that holds a production already claims one charge. So with 2 charges of a good
        /// and 2 productions, 2 &gt; 2 fails and no third production may start. The recipe must
        /// also be switched on.
        /// </summary>
        bool CanStartProductionOf(RecipeState recipe)
        {
            return recipe.active && GetChargesLeft(GetRecipeModel(recipe).GetProducedGood()) > CountOngoingProductions();
        }

        public MineRecipeModel GetRecipeModel(MineProductionState production) =>
            MB.Settings.GetMineRecipe(production.recipe);

        public float GetProductionTime(MineProductionState production) =>
            GameMB.EffectsService.GetBuildingProductionTime(this, GetRecipeModel(production),
                GetRecipeModel(production).productionTime);

        /// <summary>
        /// The production is stored in the villager's slot before it starts, so it already counts
        /// toward CountOngoingProductions.
        /// </summary>
        public MineProductionState CreateNewProduction(int villager)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(CanStartProduction());
                Assert.IsNull(state.production[GetIndexOf(villager)],
                    $"[{villager}] is trying to create new production but his slot already has some production");
            }

            var production = CreateProduction(villager);
            state.production[GetIndexOf(villager)] = production;
            return production;
        }

        MineProductionState CreateProduction(int villager)
        {
            return CreateProduction(GetRandomPossibleRecipe(), villager);
        }

        MineProductionState CreateProduction(MineRecipeModel recipe, int villager)
        {
            return new MineProductionState
            {
                worker = villager,
                recipe = recipe.Name,
                product = recipe.producedGood.ToGood(),
                multiplier = GetProductionMultiplier(GameMB.VillagersService.GetVillager(villager), 0)
            };
        }

        /// <summary>
        /// Starts at a random index and wraps around, so every recipe is checked once. With 3
        /// recipes and a start of 2, it checks 2, 0 and 1, and returns the first one that can
        /// start. Throws when none can, including when the recipe list is empty.
        /// </summary>
        public MineRecipeModel GetRandomPossibleRecipe()
        {
            var recipes = state.recipes;
            var randomIndex = RNG.Int(0, recipes.Count);
            for (var i = 0; i < recipes.Count; i++)
            {
                var recipe = recipes[(i + randomIndex) % recipes.Count];
                if (CanStartProductionOf(recipe))
                {
                    return GetRecipeModel(recipe);
                }
            }

            throw new Exception($"Cant find any ore for {this}");
        }

        public void StartProduction(MineProductionState production)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(state.production.Contains(production));
                Assert.IsTrue(production.startTime == 0);
            }

            // The timer uses the recipe's raw productionTime; speed changes are applied later
            // through the rate in UpdateProduction.
            production.SetAsStarted(GameMB.GameTime, GetRecipeModel(production).productionTime);

            view.ShowProduction();
        }

        /// <summary>
        /// Order matters. The charge is spent and the goods are stored before listeners hear of the
        /// finish. The slot is cleared last, because ProductionStopped looks the production up by
        /// its index.
        /// </summary>
        public void FinishProduction(MineProductionState production)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(state.production.Contains(production));
            }

            RemoveCharges(production);
            StoreProducedGoods(production, GetRecipeModel(production));
            DispatchProductionFinished(production);
            ProductionStopped(production);
        }

        void StoreProducedGoods(MineProductionState production, MineRecipeModel recipe)
        {
            // The main good is always stored; each extra product is rolled separately and stored
            // only on success. Both are scaled by the production's multiplier.
            Store(GetProduction(recipe.producedGood.ToGood(), recipe, false) * production.multiplier);

            foreach (var extraProduction in recipe.extraProduction)
            {
                if (extraProduction.Random())
                {
                    Store(GetProduction(extraProduction.ToGood(), recipe, true) * production.multiplier);
                }
            }
        }

        /// <summary>
        /// Each stored good is also reported to the stats and production services, credited to this
        /// mine's model.
        /// </summary>
        void Store(Good good)
        {
            ProductionStorage.Store(good);
            GameMB.StatsService.GoodProduced(good);
            GameMB.ProductionService.GoodProduced(good, model);
        }

        public Ore[] GetOreUnderMine()
        {
            if (oreUnderMine == null)
            {
                RecalculateOre();
            }

            return oreUnderMine;
        }

        void RecalculateOre()
        {
            oreUnderMine = GameMB.OreService.GetOreUnder(this);
        }

        public MineProductionState GetProductionFor(int villagerId)
        {
            return state.production[GetIndexOf(villagerId)];
        }

        public void ProductionBreaked(MineProductionState production)
        {
            ProductionStopped(production);
        }

        /// <summary>
        /// Clears the slot, and stops the working visuals only when no slot holds a production
        /// anymore.
        /// </summary>
        void ProductionStopped(MineProductionState production)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(state.production.Contains(production));
            }

            state.production[GetIndexOf(production)] = null;
            if (CountOngoingProductions() == 0)
            {
                view.StopProduction();
            }
        }

        protected override void Unregister()
        {
            GameMB.BuildingsService.Unregister(this);
        }

        /// <summary>
        /// Workers and carts are released before the ore check and storage disposal. State is
        /// unregistered only if the mine was actually placed.
        /// </summary>
        protected override void OnRemoved()
        {
            base.OnRemoved();

            ClearWorkers();
            ClearCarts();

            CheckForOreRemoval();

            DisposeStorage();
            if (state.placed)
            {
                GameMB.StateService.Unregister(state);
            }
        }

        void DisposeStorage()
        {
            ProductionStorage.Dispose();
        }

        void RegisterStorage()
        {
            ProductionStorage.Register();
        }

        /// <summary>
        /// Ore is only cleaned up under a finished mine; a construction site leaves it untouched.
        /// </summary>
        void CheckForOreRemoval()
        {
            if (!state.finished)
            {
                return;
            }

            foreach (var ore in GetOreUnderMine())
            {
                if (ShouldRemoveOre(ore))
                {
                    ore.Remove();
                }
            }
        }

        /// <summary>
        /// Ore is removed when it has no charges at all. Without mine upgrades it is also removed
        /// when it has none this mine can use.
        /// </summary>
        bool ShouldRemoveOre(Ore ore)
        {
            return !ore.HasAnyChargesLeft() ||
                   (!MB.MetaPerksService.AreMineUpgradesUnlocked() && !(ore.GetAvailableChargesFor(this) > 0));
        }

        void ClearWorkers()
        {
            foreach (var w in state.workers)
            {
                // Zero marks an empty workplace; only filled slots get their miner notified.
                if (w > 0)
                {
                    this.GetVillagerRole<Miner>(w).ReactToRemovedMine();
                }
            }
        }


        protected override void OnPicked()
        {
            base.OnPicked();

            MinePanel.Instance.Show(this);
        }

        protected override void OnPlacingStarted()
        {
            view.ShowPlacingStarted(this);
        }

        protected override void OnPlaced()
        {
            view.ShowPlaced();
        }

        /// <summary>
        /// The footprint changed, so the cached ore must be read again.
        /// </summary>
        protected override void OnMoved()
        {
            RecalculateOre();
        }

        protected override void OnUpgraded()
        {
            CheckForExtraOreRemoval();
        }

        /// <summary>
        /// For every level up to the current one, any extra charge tier that was not unlocked
        /// through GrantCharges is stripped from all ore under the mine.
        /// </summary>
        void CheckForExtraOreRemoval()
        {
            for (var i = 0; i <= state.level; i++)
            {
                if (state.unlockedExtraCharges[i])
                {
                    continue;
                }

                foreach (var ore in GetOreUnderMine())
                {
                    ore.RemoveAllExtraCharges(i);
                }
            }
        }

        protected override void RegisterState()
        {
            GameMB.StateService.Register(state);
        }

        int GetIndexOf(MineProductionState productionState) => Array.IndexOf(state.production, productionState);

        public MineRecipeModel GetRecipeModel(RecipeState state) => MB.Settings.GetMineRecipe(state.model);

        /// <summary>
        /// Counts occupied slots, whether or not their production has started.
        /// </summary>
        int CountOngoingProductions() => state.production.Sum(p => p != null ? 1 : 0);

        public override bool CanBePlacedOn(Field field)
        {
            return base.CanBePlacedOn(field) && IsOnRequiredOre();
        }

        /// <summary>
        /// Scans every tile of the footprint starting at Field. One tile with ore matching any
        /// recipe's good is enough.
        /// </summary>
        bool IsOnRequiredOre()
        {
            for (var x = Field.x; x < Field.x + Size.x; x++)
            {
                for (var y = Field.y; y < Field.y + Size.y; y++)
                {
                    if (GameMB.OreService.HasOre(new Vector2Int(x, y)) &&
                        CanGather(GameMB.OreService.GetOre(new Vector2Int(x, y)).Model))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public bool CanGather(OreModel ore) => state.recipes.Any(r => GetRecipeModel(r).producedGood.good == ore.refGood.good);

        public bool CanGather(RecipeState recipe) => GetOreUnderMine().Any(ore => GetRecipeModel(recipe).producedGood.good == ore.Model.refGood.good);

        /// <summary>
        /// Sums charges this mine may take from every ore deposit whose reference good matches,
        /// across all deposits under it.
        /// </summary>
        public int GetChargesLeft(string refGood)
        {
            var count = 0;
            foreach (var ore in GetOreUnderMine())
            {
                if (refGood == ore.GetRefGood())
                {
                    count += ore.GetAvailableChargesFor(this);
                }
            }

            return count;
        }
        public int GetMaxCharges(string refGood)
        {
            var count = 0;
            foreach (var ore in GetOreUnderMine())
            {
                if (refGood == ore.GetRefGood())
                {
                    count += ore.GetMaxChargesFor(this);
                }
            }

            return count;
        }


        /// <summary>
        /// Charges are spent from the lowest level up. At each level, a main charge from any
        /// matching ore is tried before an extra charge, and extra charges are used only if
        /// unlocked for that level. The first successful removal ends the search. If nothing could
        /// be removed, an exception is thrown only when assertions are enabled.
        /// </summary>
        void RemoveCharges(MineProductionState production)
        {
            for (var i = 0; i <= state.level; i++)
            {
                foreach (var ore in GetOreUnderMine())
                {
                    if (MatchesOre(production, ore) && ore.RemoveMainCharge(i))
                    {
                        return;
                    }
                }

                foreach (var ore in GetOreUnderMine())
                {
                    if (state.unlockedExtraCharges[i] && MatchesOre(production, ore) && ore.RemoveExtraCharge(i))
                    {
                        return;
                    }
                }
            }


            if (DebugModes.Assertions)
            {
                throw new Exception($"Can't remove charge for {production}");
            }
        }

        /// <summary>
        /// Matches by comparing the product's name to the ore's reference good name.
        /// </summary>
        bool MatchesOre(MineProductionState production, Ore ore) =>
            production.product.name == ore.Model.refGood.Name;

        public void SwitchProductionOf(RecipeState recipe)
        {
            recipe.active = !recipe.active;
        }

        public override void UpdateProduction()
        {
            foreach (var production in state.production)
            {
                // Only productions that have started and not yet finished advance, each at the
                // rate for its recipe.
                if (production is {WasStarted: true, IsFinished: false})
                {
                    production.Update(GameMB.GameTime, GetProductionRate(production.recipe));
                }
            }
        }

        /// <summary>
        /// Only extra ore changes state, unlocking extra charges at that level index. The level
        /// must fall within the unlockedExtraCharges array sized from the model's levels.
        /// </summary>
        public void GrantCharges(int oreLevel, bool isExtraOre)
        {
            if (isExtraOre)
            {
                state.unlockedExtraCharges[oreLevel] = true;
            }
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(storage, out storage);
            this.EnsureComponent(view, out view);
        }
    }
}
