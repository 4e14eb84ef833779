/*
 * Binds the shared limit panel to one workshop recipe: the local limit and its local flag are read
 * and written on the recipe state, the global limit comes from the workshops service by recipe
 * model, and changes go through the workshop. The panel is hidden during the biome's first
 * tutorial.
 */
namespace Rendania.Buildings.UI
{
    public class WorkshopRecipeLimitPanel : BaseRecipeLimitPanel
    {
        private Workshop workshop;
        private WorkshopRecipeState state;


        protected override int Limit => state.limit;

        protected override bool IsLimitLocal
        {
            get { return state.isLimitLocal; }
            // Writing the flag changes the recipe state itself, so the choice stays with the
            // recipe.
            set { state.isLimitLocal = value; }
        }

        protected override int GetGlobalLimit()
        {
            return GameMB.WorkshopsService.GetGlobalLimitFor(Settings.GetWorkshopRecipe(state.model));
        }

        protected override void ChangeBuildingLimit(int amount, bool isLocalChange)
        {
            workshop.ChangeLimitFor(state, amount, isLocalChange);
        }

        public void SetUp(Workshop workshop, WorkshopRecipeState state)
        {
            this.workshop = workshop;
            this.state = state;
            // The base SetUp runs only after workshop and state are set, since its overrides read
            // them.
            SetUp();
            CheckForTutorial();
        }

        private void CheckForTutorial()
        {
            SetActive(!TutorialService.IsFirstTutorial(Biome));
        }
    }
}
