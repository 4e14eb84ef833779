/*
 * Recipe slot for a farm. SetUp looks up the farm recipe model in settings from the state's model,
 * passes the farm, model and state to the base slot setup, and fills the planting and harvest time
 * labels. Clicking the toggle switches the farm's production of this recipe state.
 */
using UnityEngine;
using TMPro;
using System;
using Rendania.Model;

namespace Rendania.Buildings.UI
{
    public class FarmRecipeSlot : BaseRecipeSlot
    {

        [SerializeField] TMP_Text plantingTime;
        [SerializeField] TMP_Text harvestingTime;

        Farm farm;
        FarmRecipeModel model;

        public void SetUp(Farm farm, RecipeState state)
        {
            this.farm = farm;

            // The model is stored before the base SetUp call, so the overrides below that read it
            // already have a value.
            model = MB.Settings.GetFarmRecipe(state.model);
            SetUp(farm, model, state);
            SetUpTimes();
        }

        protected override RecipeModel GetRecipe() => model;

        protected override void SetUpName() => nameText.text = model.producedGood.DisplayName;

        protected override Good GetProduct() => model.producedGood.ToGood();

        protected override void OnToggleClicked() => farm.SwitchProductionOf(recipeState);

        void SetUpTimes()
        {
            // Each base time is divided by the farm's rate. For example, a plantingTime of 90 with
            // a rate of 1.5 gives 60 seconds, shown as "1:00". The m\:ss format drops any hours
            // component.
            plantingTime.text = TimeSpan.FromSeconds(model.plantingTime / farm.GetPlantingRate()).ToString(@"m\:ss");
            harvestingTime.text = TimeSpan.FromSeconds(model.harvestTime / farm.GetHarvestingRate()).ToString(@"m\:ss");
        }


        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(plantingTime, out plantingTime, "PlantingTime");
            this.EnsureComponent(harvestingTime, out harvestingTime, "HarvestingTime");
        }

    }
}
