/*
 * Fills the recipe overlay for a gatherer hut with one slot per recipe, using the model's refGood
 * as the icon. Because every recipe gets a slot, a clicked slot index is also the recipe's index
 * in the hut's state.
 */
using Rendania.Model;

namespace Rendania.Buildings.UI {
    public class GathererRecipesOverlay : BuildingRecipesOverlay {

        GathererHut gatherer;

        public void SetUp(GathererHut gatherer) {
            this.gatherer = gatherer;
            base.SetUp(gatherer);
        }

        protected override void UpdateSlots() {

            int index = 0;
            foreach(var recipe in gatherer.state.recipes) {
                var model = gatherer.GetRecipeModel(recipe);
                this.GetOrCreate(slots, index).SetUp(model.refGood.ToGood(), model.grade, index++, recipe.active, OnToggleClicked);
            }
            this.HideRest(slots, index);

        }

        void OnToggleClicked(int index) {
            gatherer.SwitchProductionOf(gatherer.state.recipes[index]);
        }

    }
}
