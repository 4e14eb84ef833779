/*
 * Computes how much a building produces and how many times a villager's work pays out, using
 * bonuses held in the shared effects state and in meta perks. GetResult adds a flat per-good bonus
 * to the base amount, scales the sum by one plus the summed percentage bonuses for the building,
 * extra output and recipe tags, and then clamps it. GetProductionMultiplier first rolls a
 * no-production chance. It then splits the summed extra-production chance into a whole number of
 * guaranteed extras plus one roll for the fractional part.
 */
using Rendania.Characters.Villagers;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Services;

namespace Rendania.Buildings
{
    public class ProductionCalculator : Serviceable
    {
        EffectsState Effects => StateService.Effects;

        public Good GetResult(Building building, Good baseProduction, RecipeModel recipe, bool isExtra)
        {
            // The flat bonus is added before the factor is applied, so the factor scales it as
            // well.
            Good result = baseProduction + GetRawProductionBonusFor(baseProduction.name);
            result *= GetProductionFactor(building, recipe, isExtra);

            return result.Clamp();
        }

        /// <summary>
        /// Behaves like the recipe overload with no recipe and isExtra false, so only the building
        /// percentage bonus enters the factor.
        /// </summary>
        public Good GetResult(Building building, Good baseProduction)
        {
            Good result = baseProduction + GetRawProductionBonusFor(baseProduction.name);
            result *= GetProductionFactor(building, null, false);

            return result.Clamp();
        }

        public int GetProductionMultiplier(
            Building building,
            Villager villager,
            float extraChance
        )
        {
            // A successful no-production roll returns zero and skips the extra-production roll
            // entirely.
            if (RNG.Roll(GetNoProductionChance(villager)))
            {
                return 0;
            }

            float chance = GetExtraProductionChance(building, villager, extraChance);
            // The integer part of the chance gives guaranteed extra units and the remainder is
            // rolled once: a chance of 1.3 gives a multiplier of 2, plus a 0.3 roll that can raise
            // it to 3.
            int multiplier = 1 + (int)chance;
            if (RNG.Roll(chance % 1))
            {
                multiplier++;
            }

            return multiplier;
        }

        float GetNoProductionChance(Villager villager)
        {
            return Effects.globalNoProductionChanceBonus + villager.state.perks.chanceForNoProduction;
        }

        float GetExtraProductionChance(
            Building building,
            Villager villager,
            float extraChance
        )
        {
            return extraChance
                + GetGlobalExtraProductionChance()
                + GetVillagerExtraProductionChance(villager)
                + GetBuildingExtraProductionChance(building);
        }

        float GetVillagerExtraProductionChance(Villager villager)
        {
            float result = 0;

            // A missing villager adds nothing to the chance.
            if (villager == null)
            {
                return result;
            }

            result += villager.state.perks.chanceForExtraProduction;

            // The profession-specific chance stacks on top of the villager's general perk chance.
            if (villager.state.perks.professionsExtraProductionChances.ContainsKey(
                villager.Profession
            ))
            {
                result += villager.state.perks.professionsExtraProductionChances[villager.Profession];
            }

            return result;
        }

        float GetBuildingExtraProductionChance(Building building)
        {
            // Buildings without upgrade state add no extra chance.
            if (building.UpgradableState == null)
            {
                return 0;
            }
            return building.UpgradableState.chanceForExtraProductionBonus;
        }

        float GetGlobalExtraProductionChance()
        {
            return Effects.globalExtraProductionChanceBonus
                + MetaStateService.Perks.globalExtraProductionChanceBonus;
        }

        int GetRawProductionBonusFor(string goodName)
        {
            if (!Effects.rawGoodsProductionBonus.ContainsKey(goodName))
            {
                return 0;
            }

            return Effects.rawGoodsProductionBonus[goodName];
        }

        float GetProductionFactor(
            Building building,
            RecipeModel recipe,
            bool isExtra
        )
        {
            // Percentages add up around a base of 1: a building bonus of 0.2 plus a recipe tag
            // bonus of 0.1 gives a factor of 1.3.
            return 1f
                + GetBuildingProductionBonus(building.Name)
                + GetBuildingExtraProductionBonus(building, isExtra)
                + GetRecipeProductionBonus(recipe);
        }

        float GetRecipeProductionBonus(RecipeModel recipe)
        {
            if (recipe == null)
            {
                return 0;
            }

            float result = 0;
            // Each tag's bonus is summed, so a recipe with two boosted tags gets both bonuses.
            foreach (var tag in recipe.tags)
            {
                result += GetRecipeTagProductionBonus(tag.Name);
            }

            return result;
        }

        float GetRecipeTagProductionBonus(string tag)
        {
            if (!Effects.recipesTagsPercentageProductionBonus.ContainsKey(tag))
            {
                return 0f;
            }

            return Effects.recipesTagsPercentageProductionBonus[tag];
        }

        public float GetBuildingProductionBonus(string building)
        {
            if (!Effects.buildingPercentageProductionBonus.ContainsKey(building))
            {
                return 0f;
            }

            return Effects.buildingPercentageProductionBonus[building];
        }

        public float GetBuildingExtraProductionBonus(Building building, bool isExtra)
        {
            // The extra-production percentage applies only when the caller marks the output as
            // extra.
            if (!isExtra)
            {
                return 0;
            }

            if (!Effects.buildingPercentageExtraProductionBonus.ContainsKey(building.Name))
            {
                return 0f;
            }

            return Effects.buildingPercentageExtraProductionBonus[building.Name];
        }
    }
}
