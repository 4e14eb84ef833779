/*
 * Asset definition for a gatherer hut: profession, workplace slots, gatherable recipes, storage
 * size and a distance setting. It also builds the localized description that lists what the hut
 * produces.
 */
using Rendania.Model;
using System;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Rendania.Buildings
{
    [CreateAssetMenu(menuName = "Building/GatheringHut")]
    public class GathererHutModel : UpgradableBuildingModel
    {
        private const string CategoryHut = "Gatherer Hut";

        public ProfessionModel profession;
        public WorkplaceModel[] workplaces;

        public GathererHutRecipeModel[] recipes;

        public GathererHut prefab;

        [Range(1, 100)]
        public int maxStorage = 4;

        [Range(1f, 20f)]
        public float maxDistance = 10;

        public override Building Prefab => prefab;
        public override ProfessionModel Profession => profession;
        public override bool IsProductionBuilding => true;
        public override bool HasProductionStorage => true;
        public override int WorkplacesCount => workplaces.Length;
        public override string Description => GetFullDescription(false);
        public override string ListDescription => GetFullDescription(true);

        private string GetFullDescription(bool list)
            => GetText(description.key, GetProductionList(list));

        /// <summary>
        /// While a game is active, the list comes from the recipe names the RecipesService holds
        /// for this model; otherwise it comes from the recipes on the asset.
        /// </summary>
        private string GetProductionList(bool list)
        {
            return IsGameActive ? GetRuntimeProductionList(list) : GetStaticProductionList(list);
        }

        private string GetStaticProductionList(bool list)
        {
            var sb = new StringBuilder();
            for (var i = 0; i < recipes.Length; i++)
                AppendProductionList(sb, recipes[i], recipes[i].refGood, i, recipes.Length, list);

            return sb.ToString();
        }

        private string GetRuntimeProductionList(bool list)
        {
            var sb = new StringBuilder();
            var names = SO.RecipesService.GetRecipesFor(Name);
            for (var i = 0; i < names.Count; i++)
            {
                var recipe = SO.Settings.GetGathererHutRecipe(names[i]);
                AppendProductionList(sb, recipe, recipe.refGood, i, names.Count, list);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Checks only the asset's recipes, not the runtime recipe list.
        /// </summary>
        public override bool IsSourceOf(GoodModel good) => recipes.Any(r => r.refGood.good == good);

        /// <summary>
        /// First throws InvalidOperationException when no recipe yields the good, so IsSourceOf
        /// should be checked beforehand.
        /// </summary>
        public override RecipeGradeModel GetGradeOf(GoodModel good) => recipes.First(r => r.refGood.good == good).grade;

        /// <summary>
        /// Appends a fresh workplace. States created afterwards size their worker and production
        /// arrays from the longer list.
        /// </summary>
        public void AddWorkplace() => workplaces = workplaces.ForceAdd(WorkplaceModel.Create());
    }
}
