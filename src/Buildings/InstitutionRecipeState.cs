/*
 * Per-recipe runtime state for an institution, adding a limit and the index of the picked
 * ingredient; one built from a model starts active with index 0.
 */
using Rendania.Model;
using UnityEngine.Assertions;

namespace Rendania.Buildings
{
    public class InstitutionRecipeState : RecipeState
    {
        public int limit;

        public int pickedGood;

        public InstitutionRecipeState()
        {
        }

        public InstitutionRecipeState(InstitutionRecipeModel model)
        {
            this.model = model.Name;
            active = true;
        }
    }
}
