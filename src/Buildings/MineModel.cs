/*
 * Describes a mine building asset: its profession, workplaces, recipes, prefab and storage cap.
 * Its description lists the produced goods. Outside a running game the list comes from the model's
 * own recipes. During play it comes from the recipes service for this building's name, resolved
 * through settings.
 */
using System.Linq;
using System.Text;
using Rendania.Model;
using UnityEngine;

namespace Rendania.Buildings
{
    [CreateAssetMenu(menuName = "Building/Mine")]
    public class MineModel : UpgradableBuildingModel
    {
        const string CategoryMine = "Mine";

        public ProfessionModel profession;
        public WorkplaceModel[] workplaces;
        public MineRecipeModel[] recipes;
        public Mine prefab;

        /// <summary>
        /// Capacity passed to the mine's production storage in Mine.SetUp.
        /// </summary>
        public int maxProductionStorage = 3;

        public override Building Prefab => prefab;
        public override ProfessionModel Profession => profession;
        public override bool IsProductionBuilding => true;
        public override bool HasProductionStorage => true;
        public override int WorkplacesCount => workplaces.Length;
        public override string Description => GetFullDescription(false);
        public override string ListDescription => GetFullDescription(true);

        /// <summary>
        /// The list flag selects the list-description variant of each entry in
        /// AppendProductionList.
        /// </summary>
        string GetFullDescription(bool list)
        {
            return GetText(description.key, GetProductionList(list));
        }

        string GetProductionList(bool list)
        {
            if (!IsGameActive)
            {
                return GetStaticProductionList(list);
            }

            return GetRuntimeProductionList(list);
        }

        string GetStaticProductionList(bool list)
        {
            var sb = new StringBuilder();
            for (var i = 0; i < recipes.Length; i++)
            {
                AppendProductionList(sb, recipes[i], recipes[i].producedGood, i, recipes.Length, list);
            }

            return sb.ToString();
        }

        /// <summary>
        /// At runtime the recipe set can differ from the asset's own array, so ids come from the
        /// recipes service.
        /// </summary>
        string GetRuntimeProductionList(bool list)
        {
            var sb = new StringBuilder();
            var ids = SO.RecipesService.GetRecipesFor(Name);
            for (var i = 0; i < ids.Count; i++)
            {
                var recipe = SO.Settings.GetMineRecipe(ids[i]);
                AppendProductionList(sb, recipe, recipe.producedGood, i, ids.Count, list);
            }

            return sb.ToString();
        }

        public override bool IsSourceOf(GoodModel good) => recipes.Any(r => r.producedGood.good == good);
        /// <summary>
        /// Uses the first recipe that produces the good; LINQ First throws if none does, so
        /// IsSourceOf should be checked first.
        /// </summary>
        public override RecipeGradeModel GetGradeOf(GoodModel good) =>
            recipes.First(r => r.producedGood.good == good).grade;

        public void AddWorkplace()
        {
            workplaces = workplaces.ForceAdd(WorkplaceModel.Create());
        }
    }
}
