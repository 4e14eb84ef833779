/*
 * Each update settles one villager's housing in three steps. A villager in a house with more
 * residents than places leaves it; then, with no house or a house of lower level than the best
 * free one for their race, they move into that free house; finally the race's homeless penalty is
 * added or removed according to whether they are now housed. The order lets a villager pushed out
 * of a crowded house be offered a free one in the same update, and the penalty step sees the final
 * outcome.
 */
using Rendania.Buildings;
using Rendania.Services;

namespace Rendania.Characters.Villagers
{
    public class Homeless : VillagerNeed
    {
        public override void UpdateStatus(Villager villager)
        {
            KickFromCrowdedHouse(villager);
            LookForBetterHouse(villager);
            UpdateHouseEffect(villager);
        }

        private void KickFromCrowdedHouse(Villager villager)
        {
            // A negative count means over capacity; a house with exactly 0 places left keeps its
            // residents.
            if (villager.HaveHouse() && villager.GetHouse().GetPlacesLeft() < 0)
                villager.GetHouse().Leave(villager);
        }

        private void UpdateHouseEffect(Villager villager)
        {
            // Races without a homeless penalty skip this step.
            if (villager.raceModel.homelessPenalty == null)
                return;

            if (villager.HaveHouse())
            {
                villager.RemoveEffect(villager.raceModel.homelessPenalty);
                return;
            }

            villager.AddEffect(villager.raceModel.homelessPenalty);
        }

        private void LookForBetterHouse(Villager villager)
        {
            var bestFreeHouse = BuildingsFinderService.FindBestFreeHouse(villager.raceModel);

            if (bestFreeHouse == null)
                return;

            if (!villager.HaveHouse())
            {
                MoveIn(villager, bestFreeHouse);
                return;
            }

            // Only a strictly higher level moves the villager; an equal level keeps them where
            // they are.
            if (bestFreeHouse.model.level > GetHouse(villager).model.level)
            {
                GetHouse(villager).Leave(villager);
                MoveIn(villager, bestFreeHouse);
                return;
            }
        }

        private void MoveIn(Villager villager, House house)
        {
            house.Join(villager);
        }

        public House GetHouse(Villager villager)
        {
            // A house id of 0 or below means no house.
            return villager.state.house <= 0 ? null : BuildingsService.GetHouse(villager.state.house);
        }
    }
}
