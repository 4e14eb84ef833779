/*
 * Each update settles one villager's hunger. If any hunger-solving need of the race already has
 * its resolve effect, the hunger effect is lifted and food perks granted. Otherwise one permitted
 * food is eaten from storage, unless a no-consumption roll spares it, extra portions may follow by
 * the extra-consumption chance, and the same status is applied. With no food at all, AddEffect is
 * called once per unit of the hunger multiplier, twice for a multiplier of 2.
 */
using Rendania.Model;
using Rendania.Services;

namespace Rendania.Characters.Villagers
{
    public class Hunger : VillagerNeed
    {
        public override void UpdateStatus(Villager villager)
        {
            if (HaveEatenAnything(villager))
            {
                villager.RemoveEffect(villager.raceModel.hungerEffect);
                ApplyFoodStatus(villager);
                return;
            }

            var food = GoodsService.GetAnyPermitedFood(villager.raceModel);
            if (!food.IsNone())
            {
                Eat(villager, food);
                return;
            }

            for (int i = 0; i < EffectsService.GetHungerMultiplier(); i++)
                villager.AddEffect(villager.raceModel.hungerEffect);
        }

        private bool HaveEatenAnything(Villager villager)
        {
            foreach (var need in villager.raceModel.needs)
            {
                if (need.category.solveHunger && IsFulfilled(villager, need))
                    return true;
            }
            return false;
        }

        private void Eat(Villager villager, Good food)
        {
            Consume(food);
            ConsumeExtra(villager);
            ApplyFoodStatus(villager);
        }

        private void Consume(Good food)
        {
            // A successful roll leaves the food in storage while the villager still counts as fed.
            if (RNG.Roll(EffectsService.GetChanceForNoConsumption(Settings.resolveConfig.foodCategory.Name)))
                return;

            StorageService.GetStorage().Remove(food);
        }

        private void ConsumeExtra(Villager villager)
        {
            var extra = GetExtraConsumptionsCount(villager);
            // Each extra portion looks for food again, so if food runs out the rest are skipped,
            // and each one can also be spared by the no-consumption roll.
            for (int i = 0; i < extra; i++)
            {
                var food = GoodsService.GetAnyPermitedFood(villager.raceModel);
                if (!food.IsNone())
                    Consume(food);
            }
        }

        private int GetExtraConsumptionsCount(Villager villager)
        {
            var chance = EffectsService.GetChanceForExtraConsumption(villager, Settings.resolveConfig.foodCategory.Name);
            // The whole part is guaranteed and the fraction is rolled: a chance of 1.3 gives one
            // extra portion, and a second one when the roll on 0.3 succeeds.
            return (int)chance + (RNG.Roll(chance % 1f) ? 1 : 0);
        }

        private void ApplyFoodStatus(Villager villager)
        {
            villager.RemoveEffect(villager.raceModel.hungerEffect);
            NeedsService.GrantPerksForFood(villager);
        }
    }
}
