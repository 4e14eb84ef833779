/*
 * Panel for a selected blight post, reachable through the static Instance set in Awake. Show binds
 * the post through the production building base. It then fills the ingredients panel, one recipe
 * button per recipe, the fuel panel and the worker slots. Each OnUpdate asks the post to update
 * its production before refreshing one production slot per worker entry. The panel hides itself
 * when a recipes popup is requested while it is active.
 */
using System.Collections.Generic;
using Rendania.Characters.Villagers;
using Rendania.View;
using Rendania.View.Popups.Recipes;
using UniRx;
using UnityEngine;

namespace Rendania.Buildings.UI
{
    public class BlightPostPanel : ProductionBuildingPanel
    {
        public static BlightPostPanel Instance;

        [SerializeField] SimpleVerticalResizer resizer;
        [SerializeField] BlightPostIngredientsStoragePanel ingredientsPanel;
        [SerializeField] BlightFuelPanel fuelPanel;
        [SerializeField] List<BlightPostProductionSlot> productionSlots;
        [SerializeField] List<BlightPostRecipeSlot> recipesButtons;

        BlightPost current;

        protected void Awake()
        {
            Instance = this;
        }

        protected override void Start()
        {
            base.Start();
            PrepareForEvents();
        }

        void PrepareForEvents()
        {
            // AddTo ties the subscription to this component, so it is disposed when the panel is
            // destroyed.
            GameMB.GameBlackboardService.RecipesPopupRequested
                .Where(_ => IsActive())
                .Subscribe(_ => Hide())
                .AddTo(this);
        }

        public void Show(BlightPost workshop)
        {
            SetUpProductionBuilding(workshop);
            // current is set after the base set-up but before the sub-panels, all of which read
            // it.
            current = workshop;

            SetUpIngredientsPanel();
            SetUpRecipesButtons();
            SetUpFuelPanel();
            OnUpdate();
        }

        void SetUpIngredientsPanel()
        {
            ingredientsPanel.SetUp(current);
        }

        void SetUpRecipesButtons()
        {
            int i = 0;
            foreach (var recipe in current.state.recipes)
            {
                GetOrCreate(recipesButtons, i++).SetUp(current, recipe);
            }

            resizer.Resize(i);
            HideRest(recipesButtons, i);
        }

        protected override void OnUpdate()
        {
            UpdateSlots();
        }

        void UpdateSlots()
        {
            UpdateProduction();
            UpdateProductionSlots();
        }

        void UpdateProduction()
        {
            // The post updates its production before the slots read it, so the slots show its
            // latest state.
            current.UpdateProduction();
        }

        void UpdateProductionSlots()
        {
            int i = 0;

            // Workers holds one id per slot. Ids of zero or below map to a null fighter, which
            // makes that slot hide itself.
            foreach (var id in current.Workers)
            {
                GetOrCreate(productionSlots, i++).UpdateSlot(current, GetBlightFighter(id));
            }

            HideRest(productionSlots, i);
        }

        BlightFighter GetBlightFighter(int id)
        {
            if (id <= 0)
            {
                return null;
            }

            return GameMB.VillagersService.GetVillager(id).GetRole<BlightFighter>();
        }

        void SetUpFuelPanel()
        {
            fuelPanel.SetUp();
        }

        protected override void ShowProductionFinished(int index, int multiplier)
        {
            // Finished-production feedback goes to the slot at the same index as the worker.
            GetOrCreate(productionSlots, index).ShowProductionFinished(multiplier);
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            EnsureComponent(fuelPanel, out fuelPanel, "Content/FuelPanel");
            EnsureComponent(resizer, out resizer, "Content/RecipesPanel");
            EnsureComponent(
                ingredientsPanel, out ingredientsPanel, "Content/IngredientsStoragePanel"
            );
            EnsureArray(productionSlots, out productionSlots);
            EnsureArray(recipesButtons, out recipesButtons, "Content/RecipesPanel");
        }
    }
}
