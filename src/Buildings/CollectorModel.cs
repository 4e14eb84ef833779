/*
 * Asset describing a collector building: its profession, workplaces, recipes, storage size and the
 * prefab to spawn. The description text formats the localized description with a list of produced
 * goods, taken from the asset's own recipes outside a running game and, during one, from the
 * recipes service for this building's name, so recipes gained at runtime also appear.
 */
using Rendania.Model;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Rendania.Buildings
{
    [CreateAssetMenu(menuName = "Building/Collector")]
    public class CollectorModel : UpgradableBuildingModel
    {
        private const string CategoryCollector = "Collector";

        public ProfessionModel profession = default;
        public WorkplaceModel[] workplaces;
        public CollectorRecipeModel[] recipes;
        public int maxStorage = 3;
        public Collector prefab;

        public override Building Prefab => prefab;
        public override ProfessionModel Profession => profession;
        public override bool IsProductionBuilding => true;
        public override bool HasProductionStorage => true;
        /// <summary>
        /// Also sets the length of the worker and production arrays when a CollectorState is
        /// created.
        /// </summary>
        public override int WorkplacesCount => workplaces.Length;

        public override string Description => GetFullDescription(false);
        public override string ListDescription => GetFullDescription(true);

        private string GetFullDescription(bool list)
        {
            return GetText(description.key, GetProductionList(list));
        }

        private string GetProductionList(bool list)
        {
            if (!IsGameActive)
                return GetStaticProductionList(list);

            return GetRuntimeProductionList(list);
        }

        private string GetStaticProductionList(bool list)
        {
            var description = new StringBuilder();

            for (int i = 0; i < recipes.Length; i++)
                AppendProductionList(description, recipes[i], recipes[i].producedGood, i, recipes.Length, list);

            return description.ToString();
        }

        private string GetRuntimeProductionList(bool list)
        {
            var description = new StringBuilder();
            // At runtime the recipe names come from the service by building name and are resolved
            // to recipe models through Settings.
            var recipes = SO.RecipesService.GetRecipesFor(Name);

            for (int i = 0; i < recipes.Count; i++)
            {
                var recipe = SO.Settings.GetCollectorRecipe(recipes[i]);
                AppendProductionList(description, recipe, recipe.producedGood, i, recipes.Count, list);
            }

            return description.ToString();
        }


        public override bool IsSourceOf(GoodModel good)
        {
            // Checks only the recipes stored on the asset, not the runtime recipe list.
            return recipes.Any(r => r.producedGood.good == good);
        }

        public override RecipeGradeModel GetGradeOf(GoodModel good)
        {
            // First throws when no recipe produces the good, so IsSourceOf should confirm it
            // beforehand.
            return recipes.First(r => r.producedGood.good == good).grade;
        }


        public void AddWorkplace()
        {
            workplaces = workplaces.ForceAdd(WorkplaceModel.Create());
        }
    }
}
