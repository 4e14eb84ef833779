/*
 * Asset that describes a water-collecting building: its profession, workplaces, one recipe per
 * season and prefab, with lookups tying goods and seasons to those recipes.
 */
using System.Linq;
using Rendania.Model;
using UnityEngine;

namespace Rendania.Buildings
{
    [CreateAssetMenu(menuName = "Building/RainCatcher")]
    public class RainCatcherModel : UpgradableBuildingModel
    {
        const string CategoryRainCatcher = "RainCatcher";

        public ProfessionModel profession;
        public WorkplaceModel[] workplaces;
        public RainCatcherRecipeModel[] recipes;
        public RainCatcher prefab;
        public int baseTankCapacity = 50;

        #region Model

        public override Building Prefab => prefab;
        public override ProfessionModel Profession => profession;
        
        public override bool IsProductionBuilding => true;
        public override bool HasProductionStorage => false;
        public override int WorkplacesCount => workplaces.Length;
        public override string Description => description.Text;
        public override string ListDescription => description.Text;

        public override bool IsSourceOf(GoodModel good)
        {
            return recipes.Any(r => r.water.good == good);
        }

        public override RecipeGradeModel GetGradeOf(GoodModel good)
        {
            // First throws when no recipe yields the good, so IsSourceOf should be checked before
            // calling this.
            return recipes.First(r => r.water.good == good).grade;
        }

        #endregion

        public RainCatcherRecipeModel GetRecipeFor(Season season)
        {
            // Recipes are indexed by the season's integer value, so their order must match the
            // Season enum and cover every season.
            return recipes[(int) season];
        }

        public void AddWorkplace()
        {
            // Replaces the array with a copy holding one more workplace. States already built keep
            // their older slot counts.
            workplaces = workplaces.ForceAdd(WorkplaceModel.Create());
        }
    }
}
