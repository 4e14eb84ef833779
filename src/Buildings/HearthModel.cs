/*
 * An asset holding a hearth's tuning: fire timing, hub range, workplaces, need recipes and
 * sacrifice recipes, plus the text for sacrifice descriptions. Hearth reads these values as it
 * runs, and HearthState sizes its arrays from workplaces and sacrificeRecipes.
 */
using System;
using Rendania.Model;
using UnityEngine;

namespace Rendania.Buildings
{
    [CreateAssetMenu(menuName = "Building/Hearth")]
    public class HearthModel : UpgradableBuildingModel
    {
        private const string CategoryHearth = "Hearth";

        /// <summary>
        /// Upper bound for burningTimeLeft; both fuel delivery and draining clamp to it.
        /// </summary>
        public float maxBurningTime = 30f;
        public float minBurningTimeToRequestFuel = 15f;
        public float minTimeToShowNoFuel = 5f;
        public float initialBurningTime = 20f;
        /// <summary>
        /// Base range, which passes through the effects service before use.
        /// </summary>
        public float hubRange = 10.5f;
        public int fuelPriority;
        public ProfessionModel profession;
        public WorkplaceModel[] workplaces;
        public HearthNeedRecipeModel[] recipes;
        public Hearth prefab;
        public HearthSacrificeRecipe[] sacrificeRecipes;

        public override Building Prefab => prefab;
        public override ProfessionModel Profession => profession;
        public override bool IsProductionBuilding => false;
        public override int WorkplacesCount => workplaces.Length;

        /// <summary>
        /// Appends to the array; a HearthState built earlier keeps its old workers length.
        /// </summary>
        public void AddWorkplace() => workplaces = workplaces.ForceAdd(WorkplaceModel.Create());

        public string GetSacrificeRecipeDesc(HearthSacrificeRecipe recipe, float rate)
        {
            // The shown amount is goodPerMin divided by rate and rounded, so 6 per minute at a
            // rate of 2 shows 3.
            return GetText(
                recipe.description.key,
                Mathf.RoundToInt(recipe.goodPerMin.amount / rate),
                recipe.goodPerMin.good.displayName,
                recipe.effect.Description,
                GetMaxStacksFor(recipe)
            );
        }

        private int GetMaxStacksFor(HearthSacrificeRecipe recipe)
        {
            // Outside an active game, the recipe's own maxLevel is shown.
            if (!IsGameActive)
                return recipe.maxLevel;
            return SO.EffectsService.GetMaxStacksFor(recipe);
        }
    }

    [Serializable]
    public class HearthSacrificeRecipe
    {
        public int maxLevel = 4;
        public LocaText name;
        public LocaText description;
        public GoodRef goodPerMin;
        public EffectModel effect;

        /// <summary>
        /// 6 goods per minute gives 0.1 per second.
        /// </summary>
        public float CostPerSec => goodPerMin.amount / 60f;

        public override string ToString() => $"Sacrafice recipe {goodPerMin}";
    }
}
