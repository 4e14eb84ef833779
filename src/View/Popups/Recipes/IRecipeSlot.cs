using Rendania.Buildings;

namespace Rendania.View.Popups.Recipes
{
    /// <summary>
    /// A recipe slot of the recipes popup; one slot at a time is picked.
    /// </summary>
    public interface IRecipeSlot
    {
        void Pick();
        void Unpick();
        WorkshopRecipeModel GetRecipe();
    }
}
