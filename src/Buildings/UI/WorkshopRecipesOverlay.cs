/*
 * Recipe overlay for a workshop. Each entry in the workshop's recipe state gets a slot showing its
 * produced good, grade and active flag. Clicking a slot's toggle switches production of the recipe
 * at that slot's index.
 */
namespace Rendania.Buildings.UI
{
    public class WorkshopRecipesOverlay : BuildingRecipesOverlay
    {
        Workshop workshop;

        public void SetUp(Workshop workshop)
        {
            this.workshop = workshop;
            base.SetUp(workshop);
        }

        protected override void UpdateSlots()
        {
            var i = 0;
            foreach (var r in workshop.state.recipes)
            {
                var recipe = workshop.GetRecipeModel(r);
                // The i++ argument passes i and then increments it, so slot i carries index i.
                // OnToggleClicked uses that index to find the same recipe entry.
                GetOrCreate(slots, i).SetUp(
                    recipe.producedGood.ToGood(),
                    recipe.grade,
                    i++,
                    r.active,
                    OnToggleClicked
                );
            }

            HideRest(slots, i);
        }

        void OnToggleClicked(int index)
        {
            workshop.SwitchProductionOf(workshop.state.recipes[index]);
        }
    }
}
