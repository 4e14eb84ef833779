/*
 * Fills the mine's recipe overlay with only the recipes it can gather, so slot indexes skip any
 * recipe that fails CanGather.
 */
using Rendania.Model;

namespace Rendania.Buildings.UI {
    public class MineRecipesOverlay : BuildingRecipesOverlay {

        Mine mine;

        public void SetUp(Mine mine) {
            this.mine = mine;
            base.SetUp(mine);
        }

        protected override void UpdateSlots() {

            int index = 0;
            foreach(var recipe in mine.state.recipes) {
                var model = mine.GetRecipeModel(recipe);

                if(mine.CanGather(recipe)) {
                    this.GetOrCreate(slots, index).SetUp(model.producedGood.ToGood(), model.grade, index++, recipe.active, OnToggleClicked);
                }

            }
            this.HideRest(slots, index);

        }

        void OnToggleClicked(int index) {
            foreach(var recipe in mine.state.recipes) {
                // The slot index is mapped back by repeating the same filter, and index drops only
                // on gatherable recipes. For recipes A (not gatherable), B and C with slot 1, A is
                // skipped, B passes at 1, and C is picked at 0.
                if(mine.CanGather(recipe) && index-- == 0) {
                    mine.SwitchProductionOf(recipe);
                    return;
                }
            }
        }

    }
}
