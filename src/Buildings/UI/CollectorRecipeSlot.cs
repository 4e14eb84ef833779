/*
 * Recipe slot for a Collector. SetUp resolves the recipe model from settings by the state's model,
 * runs the base setup, and then shows the effect-adjusted production time. The toggle switches
 * production of that recipe state on the collector, and the base class then refreshes the
 * checkmark.
 */
using Rendania.Model;

namespace Rendania.Buildings.UI
{
    public class CollectorRecipeSlot: BaseRecipeSlot
    {
        Collector collector;
        CollectorRecipeModel model;


        public void SetUp(Collector collector, RecipeState state)
        {
            this.collector = collector;
            model = MB.Settings.GetCollectorRecipe(state.model);

            // Calls the base SetUp with the resolved model, so the base name, good and grade steps
            // see this model.
            SetUp(collector, model, state);
            SetUpTime();
        }


        void SetUpTime()
        {
            // The recipe's base productionTime is adjusted by EffectsService for this collector
            // before the base class formats it as mm:ss.
            SetUpTime(EffectsService.GetBuildingProductionTime(collector, model, model.productionTime));
        }


        protected override RecipeModel GetRecipe()
        {
            return model;
        }


        protected override void SetUpName()
        {
            nameText.text = model.producedGood.DisplayName;
        }


        protected override Good GetProduct()
        {
            return model.producedGood.ToGood();
        }


        protected override void OnToggleClicked()
        {
            collector.SwitchProductionOf(recipeState);
        }
    }
}
