/*
 * Answers lookups over the buildings service's collections: free houses, farm fields for a
 * villager, nearest buildings by entrance distance, a hearth needing fuel, the next construction
 * site and the nearest water source. The distance searches scan once, keep the best candidate
 * seen, and keep the first one on ties. House and construction searches instead return the first
 * match in the order already held by the housing and buildings services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings;
using Rendania.Characters.Villagers;
using Rendania.Controller;
using Rendania.Model;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Rendania.Services
{
    public class BuildingsFinderService : GameService, IBuildingsFinderService
    {
        public House FindBestFreeHouse(RaceModel race)
        {
            // Returns the first house in SortedHouses order that is in hearth range, not full and
            // accepts the race, or null if none does.
            foreach (var houses in Serviceable.HousingService.SortedHouses.Values)
            foreach (var house in houses)
            {
                if (house.state.inHearthRange && !house.IsFull() && house.CanHouse(race))
                    return house;
            }

            return null;
        }

        public Farmfield FindUnseededFarmfield(Villager villager, Farm farm) => GetField(villager, farm, f => !f.IsSeeded());

        public Farmfield FindPlantedFarmfield(Villager villager, Farm farm) => GetField(villager, farm, f => f.IsSeeded());

        public Farmfield FindUnplowedFarmfield(Villager villager, Farm farm) =>  GetField(villager, farm, f => !f.IsPlowed());

        /// <summary>
        /// Chooses the field nearest the villager among those with no current worker that pass the
        /// check and lie inside the farm's area. Ties keep the earlier field, and null is returned
        /// when none fits.
        /// </summary>
        private Farmfield GetField(Villager villager, Farm farm, Func<Farmfield, bool> check)
        {
            Farmfield best = null;
            var min = float.MaxValue;

            foreach (var field in Serviceable.BuildingsService.Farmfields)
            {
                if (
                    field.Value.state.currentWorker <= 0 &&
                    check(field.Value) &&
                    IsInsideArea(field.Value, farm)
                )
                {
                    var distance = Vector3.Distance(villager.Position, field.Value.BuildingState.position);
                    if (best == null || distance < min)
                    {
                        best = field.Value;
                        min = distance;
                    }
                }
            }

            return best;
        }

        private bool IsInsideArea(Farmfield field, Farm farm)
        {
            // The area rect is 2D, so the field's x and z serve as its x and y, and height is
            // ignored.
            return farm.AreaRect.Contains(new Vector2(field.Center.x, field.Center.z));
        }

        private bool HaveAnyCysts(ProductionBuilding pb)
        {
            return pb.HasBlight() && pb.GetBuildingBlight().GetFreeToBurnCysts() > 0;
        }

        public Building FindNearestBuilding(Vector3 position)
        {
            return FindNearestBuilding(Serviceable.BuildingsService.Buildings.Values, position);
        }

        public Hearth FindNearestActiveHearth(Vector3 position)
        {
            // Falls back to the first hearth, burning or not, when none is burning. First throws
            // if there are no hearths.
            return FindNearestBuilding(Serviceable.BuildingsService.Hearths.Values, position, IsHearthActive) 
                ?? Serviceable.BuildingsService.Hearths.Values.First();
        }

        private bool IsHearthActive(Hearth h)
        {
            return h.state.burningTimeLeft > 0;
        }

        public Storage FindNearestStorage(Vector3 position)
        {
            return FindNearestBuilding(Serviceable.BuildingsService.Storages.Values, position);
        }

        public T FindNearestBuilding<T>(IEnumerable<T> collection, Vector3 position) where T : Building
        {
            // Null for an empty collection. Otherwise this is the building with the closest
            // entrance, and the first one is kept on equal distance.
            var result = (T) null;
            var distance = float.MaxValue;
            foreach (var building in collection)
            {
                var newDistance = Vector3.Distance(building.Entrance, position);
                if (result == null || newDistance < distance)
                {
                    result = building;
                    distance = newDistance;
                }
            }

            return result;
        }
        public T FindNearestBuilding<T>(IEnumerable<T> collection, Vector3 position, Func<T, bool> condition) where T : Building
        {
            var result = (T) null;
            var distance = float.MaxValue;
            foreach (var building in collection)
            {
                if (!condition(building)) continue;

                var newDistance = GetDistanceTo(position, building);
                if (result == null || newDistance < distance)
                {
                    result = building;
                    distance = newDistance;
                }
            }

            return result;
        }

        private float GetDistanceTo<T>(Vector3 position, T building) where T : Building
        {
            return Vector3.Distance(building.Entrance, position);
        }

        public int SumHousingPlaces()
        {
            return Serviceable.BuildingsService.Houses.Sum(
                h => h.Value.GetHousingPlaces()
            );
        }

        public Hearth FindBuildingInNeedOfFuel()
        {
            Hearth result = null;
            foreach (var candidate in Serviceable.BuildingsService.Hearths.Values)
            {
                if (!candidate.state.isUsingFire) continue;
                // Only hearths using fire with burning time at or under their model's threshold
                // qualify; e.g. 20 left against a threshold of 30 qualifies. The highest
                // fuelPriority wins, with the earlier hearth kept on ties.
                if (candidate.state.burningTimeLeft > candidate.model.minBurningTimeToRequestFuel) continue;
                if (result == null || candidate.model.fuelPriority > result.model.fuelPriority)
                    result = candidate;
            }

            return result;
        }

        public Building FindBuildingForConstruction()
        {
            var buildings = Serviceable.BuildingsService.OrderedConstruction;

            foreach (var list in buildings)
                foreach (var building in list)
                {
                    // A site that is not sleeping is returned when all goods are delivered and it
                    // has fewer builders than its max. It is also returned when any cost good can
                    // still be reserved on it and storage holds at least one unit of it.
                    if (building.BuildingState.isSleeping) continue;

                    if (building.AllGoodsDelivered() && building.BuildingState.builders < building.BuildingModel.maxBuilders)
                        return building;

                    var costGoods = Serviceable.ConstructionService.GetConstructionCostFor(building.BuildingModel);
                    foreach (var good in costGoods)
                        if (
                            building.BuildingState.deliveredGoods.CanReserveAny(good.name) &&
                            Serviceable.StorageService.GetStorage().IsAvailable(good.name, 1)
                        )
                            return building;
                }

            return null;
        }

        public Building FindNearestHydrant(Vector3 position)
        {
            var closestHydrant = FindNearestBuilding(Serviceable.BuildingsService.Hydrants.Values, position);
            var closestBlightPost = FindNearestBuilding(Serviceable.BuildingsService.BlightPosts.Values, position);

            // A blight post is returned only if there is no hydrant or the post is strictly
            // closer, so equal distance favors the hydrant. Null comes back only when both are
            // missing.
            if (
                closestHydrant == null ||
                closestBlightPost != null && GetDistanceTo(position, closestHydrant) > GetDistanceTo(position, closestBlightPost)
            ) return closestBlightPost;

            return closestHydrant;
        }
    }
}
