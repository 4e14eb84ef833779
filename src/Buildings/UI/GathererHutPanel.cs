/*
 * Panel for a gatherer hut. Show binds the hut, fills the storage panel and the recipe slots, then
 * runs OnUpdate. OnUpdate asks the hut to update its production and refreshes one production slot
 * per worker entry. Slots are reused from serialized lists through GetOrCreate, and the unused
 * ones are hidden with HideRest. When the moving-recipes client preference is on, recipes are
 * ordered by priority; a priority change rebuilds the recipe slots and plays a particle on the
 * slot at the recipe's new position.
 */
using Pathfinding;
using System.Collections.Generic;
using UnityEngine;
using Rendania.Buildings;
using Rendania.Characters.Villagers;
using Rendania.Model;
using System.Linq;
using Rendania.View;

namespace Rendania.Buildings.UI
{
    public class GathererHutPanel : ProductionBuildingPanel
    {
        /// <summary>
        /// Set in Awake, so it holds whichever panel awoke last.
        /// </summary>
        public static GathererHutPanel Instance;

        [SerializeField] BuildingStoragePanel storagePanel;
        [SerializeField] List<GathererHutProductionSlot> productionSlots;
        [SerializeField] List<GathererHutRecipeSlot> recipesButtons;

        GathererHut hut;

        void Awake() => Instance = this;


        public void Show(GathererHut gathererHut)
        {
            // The base setup runs before the hut field is assigned; the setup steps that follow
            // read the hut field.
            SetUpProductionBuilding(gathererHut);
            hut = gathererHut;

            SetUpStoragePanel();
            SetUpRecipes();

            OnUpdate();
        }


        void SetUpStoragePanel() => storagePanel.SetUp(hut.ProductionStorage);

        void SetUpRecipes()
        {
            // The index counts filled buttons so HideRest hides the remainder. For example, 3
            // recipes with 5 pooled buttons hides the last 2.
            var index = 0;

            foreach (var recipe in GetOrderedRecipes())
            {
                this.GetOrCreate(recipesButtons, index++).SetUp(hut, recipe, OnPrioChanged);
            }

            this.HideRest(recipesButtons, index);
        }

        void OnPrioChanged(RecipeState state)
        {
            // The old position must be read before SetUpRecipes rebinds the buttons to the new
            // order. FindIndex gives -1 if no button holds the state.
            var oldPrio = recipesButtons.FindIndex(r => r.State == state);
            SetUpRecipes();
            // For example, a recipe moving from index 2 to index 0 gives oldPrio 2 greater than
            // newPrio 0, so the right particle plays. With ordering off, positions do not change
            // and neither particle plays.
            var newPrio = System.Array.IndexOf(GetOrderedRecipes().ToArray(), state);
            if (oldPrio > newPrio)
            {
                recipesButtons[newPrio].ShowMovedRightParticle();
            }

            if (oldPrio < newPrio)
            {
                recipesButtons[newPrio].ShowMovedLeftParticle();
            }
        }

        /// <summary>
        /// OrderByDescending is a stable sort, so recipes with equal priority keep their stored
        /// order.
        /// </summary>
        IEnumerable<RecipeState> GetOrderedRecipes() =>
            MB.ClientPrefsService.MovingRecipesEnabled.Value
                ? hut.state.recipes.OrderByDescending(o => o.prio)
                : hut.state.recipes;


        protected override void OnUpdate() => UpdateSlots();


        void UpdateSlots()
        {
            UpdateProduction();
            UpdateProductionSlots();
        }

        void UpdateProduction() => hut.UpdateProduction();

        void UpdateProductionSlots()
        {
            var index = 0;
            // A worker id of 0 or less gives a null worker, which hides that slot. The index still
            // advances, so slot positions match worker positions.
            foreach (var workerId in hut.Workers)
            {
                this.GetOrCreate(productionSlots, index++).UpdateSlot(hut, GetWorker(workerId));
            }

            this.HideRest(productionSlots, index);
        }

        Gatherer GetWorker(int id) => id <= 0 ? null : GameMB.VillagersService.GetVillager(id).GetRole<Gatherer>();

        public override void Hide()
        {
            hut.Unpick();
            base.Hide();
        }

        /// <summary>
        /// The index addresses the same slot position that UpdateProductionSlots assigned to the
        /// worker.
        /// </summary>
        protected override void ShowProductionFinished(int index, int multiplier) => this.GetOrCreate(productionSlots, index).ShowProductionFinished(multiplier);

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(storagePanel, out storagePanel, "Content/StoragePanel");
            this.EnsureArray(productionSlots, out productionSlots);
            this.EnsureArray(recipesButtons, out recipesButtons);
        }

    }
}
