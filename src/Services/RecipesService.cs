/*
 * Keeps each building type's list of enabled recipe names in saved state and answers which goods a
 * building can produce. A building's entry is created on first access from the recipes its model
 * defines. Every add or remove clears a cached map from building to goods, which
 * IsBuildingProducing rebuilds on demand. It also builds recipe state objects whose default flags
 * come from client preferences.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings;

namespace Rendania.Services
{
    public class RecipesService : GameService, IRecipesService
    {
        /// <summary>
        /// Cache from building name to produced goods; it is not saved, and a building's entry is
        /// dropped after any recipe change for that building.
        /// </summary>
        private Dictionary<string, List<string>> buildingsProductionMap = new Dictionary<string, List<string>>();

        private Dictionary<string, List<string>> Recipes => Serviceable.StateService.Buildings.recipes;

        public void AddRecipe(string building, string recipe)
        {
            if (!Recipes.ContainsKey(building))
            {
                AddBuilding(building);
            }

            // Keeps names unique, so a recipe added twice is stored once.
            if (!Recipes[building].Contains(recipe))
            {
                Recipes[building].Add(recipe);
            }

            MarkBuildingsGoodDirty(building);
        }

        public void RemoveRecipe(string building, string recipe)
        {
            if (!Recipes.ContainsKey(building))
            {
                AddBuilding(building);
            }

            // Removing a name that is not present leaves the list unchanged but still clears the
            // cache entry.
            Recipes[building].Remove(recipe);

            MarkBuildingsGoodDirty(building);
        }

        public List<string> GetRecipesFor(string building)
        {
            if (!Recipes.ContainsKey(building))
            {
                AddBuilding(building);
            }

            // The returned list is the one held in state, so a caller that changes it alters the
            // saved recipes without clearing buildingsProductionMap.
            return Recipes[building];
        }

        /// <summary>
        /// Dictionary.Add throws for a building already present, so callers check ContainsKey
        /// first, as the methods above do.
        /// </summary>
        public void AddBuilding(string building) => Recipes.Add(building, GetInitialRecipes(Serviceable.Settings.GetBuilding(building)));

        /// <summary>
        /// Only the model types listed here carry recipes; any other building starts with an empty
        /// list.
        /// </summary>
        public List<string> GetInitialRecipes(BuildingModel model)
        {
            if (model is WorkshopModel workshop)
                return workshop.recipes.Select(r => r.Name).ToList();
            else if (model is FarmModel farm)
                return farm.recipes.Select(r => r.Name).ToList();
            else if (model is GathererHutModel hut)
                return hut.recipes.Select(r => r.Name).ToList();
            else if (model is CampModel cmp)
                return cmp.recipes.Select(r => r.Name).ToList();
            else if (model is CollectorModel cll)
                return cll.recipes.Select(r => r.Name).ToList();
            else if (model is MineModel mine)
                return mine.recipes.Select(r => r.Name).ToList();
            else if (model is InstitutionModel ins)
                return ins.recipes.Select(r => r.Name).ToList();
            else if (model is BlightPostModel post)
                return post.recipes.Select(r => r.Name).ToList();
            else if (model is RainCatcherModel rc)
                return rc.recipes.Select(r => r.Name).ToList();
            else
                return new List<string>();
        }

        public List<RecipeState> CreateInitialRecipes(string building) => GetRecipesFor(building).ConvertAll(r => new RecipeState(r));

        public List<WorkshopRecipeState> CreateIntialWorkshopRecipes(WorkshopModel workshop) => GetRecipesFor(workshop.Name).ConvertAll(CreateWorkshopRecipeState);

        public List<BlightPostRecipeState> CreateIntialBlightPostRecipes(BlightPostModel post) => GetRecipesFor(post.Name).ConvertAll(CreateBlightPostRecipeState);

        /// <summary>
        /// The third and fourth arguments both depend on NoIngredientsByDefault: when it is set
        /// both are false, otherwise the third is true and the fourth follows
        /// AllIngredientsByDefault. The fifth is false whenever DisableAllRecipesByDefault is set.
        /// </summary>
        public WorkshopRecipeState CreateWorkshopRecipeState(string model) => new WorkshopRecipeState(Serviceable.Settings.GetWorkshopRecipe(model),
            Serviceable.WorkshopsService.GetGlobalLimitFor(Serviceable.Settings.GetWorkshopRecipe(model)),
            !Serviceable.ClientPrefsService.NoIngredientsByDefault.Value,
            !Serviceable.ClientPrefsService.NoIngredientsByDefault.Value && Serviceable.ClientPrefsService.AllIngredientsByDefault.Value,
            !Serviceable.ClientPrefsService.DisableAllRecipesByDefault.Value
        );

        /// <summary>
        /// Uses the same flags as the workshop version, without a global limit.
        /// </summary>
        public BlightPostRecipeState CreateBlightPostRecipeState(string model) => new BlightPostRecipeState(Serviceable.Settings.GetBlightPostRecipe(model),
            !Serviceable.ClientPrefsService.NoIngredientsByDefault.Value,
            !Serviceable.ClientPrefsService.NoIngredientsByDefault.Value && Serviceable.ClientPrefsService.AllIngredientsByDefault.Value,
            !Serviceable.ClientPrefsService.DisableAllRecipesByDefault.Value
        );

        public bool IsBuildingProducing(string building, string good)
        {
            if (!buildingsProductionMap.ContainsKey(building))
            {
                MapProductionFor(building);
            }

            return buildingsProductionMap[building].Contains(good);
        }

        private void MapProductionFor(string building)
        {
            // Recipes whose produced good is null are left out.
            buildingsProductionMap[building] = GetRecipesFor(building)
                .Select(r => Serviceable.Settings.GetRecipe(r).GetProducedGood())
                .Where(pg => pg != null)
                .ToList();
        }

        private void MarkBuildingsGoodDirty(string building)
        {
            buildingsProductionMap.Remove(building);
        }
    }
}
