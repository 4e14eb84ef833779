/*
 * Fills the rain catcher's building panel. Show stores the building in current, runs the base
 * production setup, the resizer and the tabs, then calls OnUpdate once. OnUpdate refreshes the
 * building's production, lays out one slot per entry in its Workers list, and draws the current
 * water type and the current recipe's amount, adjusted time and grade. The water tooltip and
 * background sound read the current water type only when they are asked for, so they follow the
 * building last passed to Show. Every update path depends on Show having set current.
 */
using System.Collections.Generic;
using Rendania.Characters.Villagers;
using Rendania.Model.Sound;
using Rendania.View.HUD;
using TMPro;
using UnityEngine.UI;
using UnityEngine;

namespace Rendania.Buildings.UI
{
    public class RainCatcherPanel : ProductionBuildingPanel
    {
        public static RainCatcherPanel Instance;
        [SerializeField] TMP_Text waterCounter;
        [SerializeField] TMP_Text timeCounter;
        [SerializeField] Image gradeIcon;
        [SerializeField] Image waterIcon;
        [SerializeField] WaterTankBar tankBar;
        [SerializeField] SimpleTooltipRemoteTrigger waterTrigger;
        [SerializeField] BuildngPanelSectionResizer panelResizer;
        [SerializeField] List<RainCatcherProductionSlot> productionSlots;

        /// <summary>
        /// Holds the building last passed to Show. It is null until then, and the update, tooltip
        /// and sound methods all dereference it.
        /// </summary>
        RainCatcher current;

        protected void Awake() => Instance = this;

        protected override void Start()
        {
            base.Start();
            // The tooltip callbacks are registered once. They read current when the tooltip opens,
            // not when they are registered.
            StartTriggers();
        }

        void StartTriggers()
        {
            waterTrigger.SetUp(
                GetWaterTooltipHeader,
                GetWaterTooltipDesc
            );
        }

        public void Show(RainCatcher rainCatcher)
        {
            current = rainCatcher;

            SetUpProductionBuilding(rainCatcher);
            SetUpResizer();
            SetUpTabs();

            // Fills the panel right away, so none of the previous building's data stays visible.
            OnUpdate();
        }

        void SetUpResizer() => panelResizer.SetUp(current);

        void UpdateWater()
        {
            waterIcon.sprite = current.GetCurrentWaterType().roundIcon;
            tankBar.SetUp(current.GetCurrentWaterType());
        }

        void UpdateRecipe(RainCatcherRecipeModel recipe)
        {
            waterCounter.text = recipe.amount.ToString();
            // The raw recipe time goes through the effects service together with this building, so
            // the timer includes the building's effects.
            timeCounter.text = RichTextService.GetMinSecTimer(GetProductionTime(recipe));
            gradeIcon.sprite = recipe.grade.icon;
        }

        float GetProductionTime(RainCatcherRecipeModel recipe) =>
            EffectsService.GetBuildingProductionTime(current, recipe, recipe.productionTime);

        protected override void OnUpdate()
        {
            // Production is refreshed on the building before the slots read each worker's
            // production state from it.
            UpdateProduction();
            UpdateProductionSlots();
            UpdateWater();
            UpdateRecipe(current.GetCurrentRecipe());
        }

        void UpdateProduction()
        {
            current.UpdateProduction();
        }

        void UpdateProductionSlots()
        {
            // Slot i matches the i-th worker entry. An id of 0 or below still uses up a slot, and
            // that slot hides itself because GetWorker returns null. With 3 entries, i ends at 3,
            // and HideRest handles slots from index 3 on.
            var i = 0;
            foreach (var rId in current.Workers)
            {
                GetOrCreate(productionSlots, i++)
                    .UpdateSlot(current, GetWorker(rId));
            }

            HideRest(productionSlots, i);
        }

        /// <summary>
        /// Ids of zero or below map to null without looking up a villager.
        /// </summary>
        RainCatcherWorker GetWorker(int id) =>
            id <= 0 ? null : VillagersService.GetVillager(id).GetRole<RainCatcherWorker>();

        protected override void ShowProductionFinished(int index, int multiplier)
        {
            GetOrCreate(productionSlots, index)
                .ShowProductionFinished(multiplier);
        }

        string GetWaterTooltipHeader() => current.GetCurrentWaterType().GetNameWithIcon();

        string GetWaterTooltipDesc() => current.GetCurrentWaterType().description.Text;

        protected override SoundModel GetBackgroundSound()
            => current.GetCurrentWaterType().extractorPaneLoop?.GetNext();

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            EnsureComponent(waterIcon, out waterIcon, "Content/WaterPanel/Water/Mask/Icon");
            EnsureComponent(waterTrigger, out waterTrigger, "Content/WaterPanel/Water");
            EnsureComponent(waterCounter, out waterCounter, "Content/WaterPanel/Water/Amount/Counter");
            EnsureComponent(tankBar, out tankBar, "Content/WaterPanel/TankBar");
            EnsureComponent(gradeIcon, out gradeIcon, "Content/WaterPanel/Grade");
            EnsureComponent(timeCounter, out timeCounter, "Content/WaterPanel/Time");
            EnsureComponent(panelResizer, out panelResizer, "Content/WaterPanel");
            EnsureArray(productionSlots, out productionSlots);
        }
    }
}
