/*
 * Building panel for an institution: Show stores the institution and fills recipe slots, active
 * effect slots, the ingredients storage panel and the effects tab, then runs OnUpdate once.
 * Production slots, one per workplace entry, are rebuilt on every OnUpdate from the current
 * workers, so they follow changes to the worker list while the panel is open.
 */
using System.Collections.Generic;
using Rendania.Characters.Villagers;
using Rendania.Model;
using Rendania.Services;
using Rendania.View;
using QFSW.QC;
using UnityEngine;

namespace Rendania.Buildings.UI
{
    public class InstitutionPanel : BuildingPanel
    {
        public static InstitutionPanel Instance;


        [Header("Institution")]
        [SerializeField] BuildingTabsPanel tabsPanel;
        [SerializeField] BuildingPanelTab effectsTab;
        [SerializeField] InstitutionIngredientsStoragePanel storagePanel;
        [SerializeField] List<InstitutionRecipeSlot> recipesSlots;
        [SerializeField] List<InstitutionEffectSlot> activeEffectsSlots;
        [SerializeField] List<InstitutionProductionSlot> productionSlots;

        Institution current;


        private void Awake()
        {
            Instance = this;
        }

        protected override void Start()
        {
            base.Start();
            StartTabs();
        }

        void StartTabs()
        {
            tabsPanel.StartTabs(this);
        }

        public void Show(Institution gathererHut)
        {
            // SetUpBuilding runs before current is assigned, and every step after it reads
            // current.
            SetUpBuilding(gathererHut);
            current = gathererHut;
            SetUpRecipesSlots();
            SetUpActiveEffectsSlots();
            SetUpIngredientsPanel();
            SetUpEffectsTab();
            // This fills the production slots right away instead of waiting for the next update.
            OnUpdate();
        }

        private void SetUpIngredientsPanel()
        {
            storagePanel.SetUp(current);
        }

        protected override void OnUpdate()
        {
            UpdateProductionSlots();
        }

        private void SetUpRecipesSlots()
        {
            int index = 0;
            foreach (var recipeState in current.state.recipes)
                GetOrCreate(recipesSlots, index++).SetUp(current, recipeState);
            HideRest(recipesSlots, index);
        }

        private void SetUpActiveEffectsSlots()
        {
            var index = 0;
            foreach (var effect in current.model.activeEffects)
            {
                var slot = GetOrCreate(activeEffectsSlots, index++);
                slot.SetUp(current, effect);
            }

            HideRest(activeEffectsSlots, index);
        }

        private void UpdateProductionSlots()
        {
            var index = 0;
            // Every entry in Workers gets a slot, including empty ones, which are given a null
            // worker.
            foreach (var slotId in current.Workers)
                GetOrCreate(productionSlots, index++).UpdateSlot(GetWorker(slotId));

            HideRest(productionSlots, index);
        }

        private Clerk GetWorker(int id)
        {
            // An id above zero is looked up as a villager and its Clerk role is returned, while
            // zero or less is treated as an empty workplace and yields null.
            return id > 0
                ? VillagersService.GetVillager(id).GetRole<Clerk>()
                : null;
        }

        private void SetUpEffectsTab()
        {
            // The effects tab is turned on or off by the base panel's ShouldEnableEffectsPanel
            // check.
            tabsPanel.SwitchTab(effectsTab, ShouldEnableEffectsPanel());
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            EnsureComponent(storagePanel, out storagePanel, "Content/IngredientsStoragePanel");
            EnsureComponent(tabsPanel, out tabsPanel, "Content/TabsPanel");
            EnsureComponent(effectsTab, out effectsTab, "Content/TabsPanel/Effects");
            EnsureArray(recipesSlots, out recipesSlots);
            EnsureArray(activeEffectsSlots, out activeEffectsSlots);
            EnsureArray(productionSlots, out productionSlots);
        }
    }
}
