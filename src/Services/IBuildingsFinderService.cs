/*
 * An IGameService that picks buildings for tasks: a free house for a race, farmfields in a given
 * state for a villager's farm, the nearest building, hearth, storage or hydrant to a position, a
 * hearth needing fuel, a construction, and the sum of housing places.
 */
using Rendania.Buildings;
using Rendania.Characters.Villagers;
using Rendania.Model;
using UnityEngine;

namespace Rendania.Services
{
  public interface IBuildingsFinderService : IGameService
  {
    House FindBestFreeHouse(RaceModel race);
    Farmfield FindUnseededFarmfield(Villager villager, Farm farm);
    Farmfield FindPlantedFarmfield(Villager villager, Farm farm);
    Farmfield FindUnplowedFarmfield(Villager villager, Farm farm);
    Building FindNearestBuilding(Vector3 position);
    Hearth FindNearestActiveHearth(Vector3 position);
    Storage FindNearestStorage(Vector3 position);
    Hearth FindBuildingInNeedOfFuel();
    Building FindBuildingForConstruction();
    Building FindNearestHydrant(Vector3 position);
    int SumHousingPlaces();
  }
}
