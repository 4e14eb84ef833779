/*
 * Drives a farm field's visuals: a plan overlay during placement, a plowed effect toggled on and
 * off, and one plant instance per plant prefab that receives animation calls. SetUpPlant must run
 * before the planting, harvesting and ready calls, because those use the current plant without a
 * null check. The break and wither calls tolerate a field with no plant.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rendania.Buildings
{
    public class FarmfieldView : BuildingView
    {
        /// <summary>
        /// Cache keyed by plant prefab. Each prefab is instantiated under plantParent once and
        /// reused whenever a recipe with that prefab is set up again.
        /// </summary>
        private readonly Dictionary<PlantView, PlantView> plants = new();
        private PlantView plant;

        [SerializeField]
        private FarmfieldPlanOverlay planOverlay;

        [SerializeField]
        private Transform plantParent;

        [SerializeField]
        private GameObject plowedEffect;

        public void SetUpPlant(FarmRecipeModel recipe)
        {
            plant = GetPlantView(recipe);
            plant.SetActive(true);
        }

        private PlantView GetPlantView(FarmRecipeModel recipe)
        {
            if (!plants.ContainsKey(recipe.plant)) plants.Add(recipe.plant, Instantiate(recipe.plant, plantParent));

            return plants[recipe.plant];
        }

        public void ShowPlanting()
        {
            plant.ShowPlanting();
        }

        public void PlantingBreaked()
        {
            plant?.PlantingBreaked();
        }

        public void ShowHarvesting()
        {
            plant.ShowHarvesting();
        }

        public void HarvestingBreaked()
        {
            plant?.HarvestingBreaked();
        }

        public void ShowPlantReady()
        {
            plant.ShowPlantReady();
        }

        public void ShowWithering()
        {
            plant?.ShowWithering();
        }

        public void ShowPlacingStarted(Farmfield farmfield)
        {
            planOverlay.Show(farmfield);
        }

        public void ShowPlaced()
        {
            planOverlay.Hide();
        }

        public void ShowPlowed(bool isPlowed)
        {
            plowedEffect.SetActive(isPlowed);
        }

        /// <summary>
        /// Finds the plowed effect and the plant parent by child path under ToRotate/Content, then
        /// runs the base setup.
        /// </summary>
        public override void EditorSetUp()
        {
            EnsureComponent(plowedEffect, out plowedEffect, "ToRotate/Content/PlowedEffect");
            EnsureComponent(planOverlay, out planOverlay);
            EnsureComponent(plantParent, out plantParent, "ToRotate/Content");

            base.EditorSetUp();
        }
    }
}
