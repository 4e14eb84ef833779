/*
 * Fills the recipe overlay for a collector with one slot per recipe in its state, looking up each
 * model in settings. A toggle click switches production of the recipe at that slot's index.
 */
using Rendania.Model;

namespace Rendania.Buildings.UI {
    public class CollectorRecipesOverlay : BuildingRecipesOverlay {

        Collector collector;

        public void SetUp(Collector collector) {
            this.collector = collector;
            base.SetUp(collector);
        }

        protected override void UpdateSlots() {

            int index = 0;
            foreach(var recipe in collector.state.recipes) {
                var model = MB.Settings.GetCollectorRecipe(recipe.model);
                this.GetOrCreate(slots, index).SetUp(model.producedGood.ToGood(), model.grade, index++, recipe.active, OnToggleClicked);
            }
            this.HideRest(slots, index);

        }

        void OnToggleClicked(int index) {
            collector.SwitchProductionOf(collector.state.recipes[index]);
        }

    }
}
