/*
 * Holds a farm type's data as a Unity asset: storage size, workplaces, recipes, work area and
 * plowing values. Its description text embeds a list of the goods it produces. That list is built
 * from the asset's own recipes outside a running game and from the recipes service during play.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using Rendania.View;
using UnityEngine;

namespace Rendania.Buildings
{
    [CreateAssetMenu(menuName = "Building/Farm")]
    public class FarmModel : UpgradableBuildingModel
    {
        private const string CategoryFarm = "Farm";

        public int maxStorage;
        public ProfessionModel profession;
        public WorkplaceModel[] workplaces;
        public FarmRecipeModel[] recipes;
        public Farm prefab;
        public Vector2Int workArea = new Vector2Int(3, 3);
        public float plowingTime = 10f;
        public float plowingExtraProductionChance = .1f;

        public override Building Prefab => prefab;
        public override ProfessionModel Profession => profession;
        public override bool IsProductionBuilding => true;
        public override bool HasProductionStorage => true;
        public override int WorkplacesCount => workplaces.Length;
        public override string Description => GetFullDescription(false);
        public override string ListDescription => GetFullDescription(true);

        /// <summary>
        /// The description text is looked up by key and formatted with the production list. The
        /// list flag selects the list-style variant passed to AppendProductionList.
        /// </summary>
        private string GetFullDescription(bool list)
        {
            return GetText(description.key, GetProductionList(list));
        }

        private string GetProductionList(bool list)
        {
            if(!IsGameActive) return GetStaticProductionList(list);
            return GetRuntimeProductionList(list);
        }

        private string GetStaticProductionList(bool list)
        {
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < recipes.Length; i++)
            {
                AppendProductionList(sb, recipes[i], recipes[i].producedGood, i, recipes.Length, list);
            }
            return sb.ToString();
        }
        
        /// <summary>
        /// Recipe names come from the recipes service for this building's name. Each name is then
        /// resolved to a farm recipe model through the settings.
        /// </summary>
        private string GetRuntimeProductionList(bool list)
        {
            var sb = new System.Text.StringBuilder();
            List<string> names = SO.RecipesService.GetRecipesFor(this.Name);
            for (int i = 0; i < names.Count; i++)
            {
                FarmRecipeModel recipe = SO.Settings.GetFarmRecipe(names[i]);
                AppendProductionList(sb, recipe, recipe.producedGood, i, names.Count, list);
            }
            return sb.ToString();
        }
        
        /// <summary>
        /// Checks the asset's own recipes, not the runtime recipe list.
        /// </summary>
        public override bool IsSourceOf(GoodModel good)
        {
            return recipes.Any(r => r.producedGood.good == good);
        }
        
        /// <summary>
        /// First throws when no recipe produces the good, so this is meant for goods where
        /// IsSourceOf is true.
        /// </summary>
        public override RecipeGradeModel GetGradeOf(GoodModel good)
        {
            return recipes.First(r => r.producedGood.good == good).grade;
        }

        public void AddWorkplace()
        {
            this.workplaces = workplaces.ForceAdd(WorkplaceModel.Create());
        }
    }
}
