/*
 * Fills the recipe overlay for a farm with one slot per recipe in state order, so a toggle's slot
 * index maps straight back into farm.state.recipes to switch that recipe.
 */
using Rendania.Model;

namespace Rendania.Buildings.UI {
    public class FarmRecipesOverlay : BuildingRecipesOverlay {

        Farm farm;

        public void SetUp(Farm farm) {
            this.farm = farm;
            base.SetUp(farm);
        }

        protected override void UpdateSlots() {

            int index = 0;
            foreach(var recipe in farm.state.recipes) {
                var model = MB.Settings.GetFarmRecipe(recipe.model);
                this.GetOrCreate(slots, index).SetUp(model.producedGood.ToGood(), model.grade, index++, recipe.active, OnToggleClicked);
            }
            this.HideRest(slots, index);
        }

        void OnToggleClicked(int index) {
            farm.SwitchProductionOf(farm.state.recipes[index]);
        }

    }
}
