/*
 * Reacts to villagers removed with loss type Death. Every spawn-on-death effect named in the
 * effect state rolls its own chance. On success, a completed building of the effect's type is
 * placed on the villager's grid field or the first suitable neighbour, replacing a road there.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UniRx;
using Rendania.Characters.Villagers;
using Rendania.Buildings;
using Rendania.Model.Effects.Events;

namespace Rendania.Controller.Events
{
    public class SpawnBuildingOnDeathEffectsController : GameMB
    {
        private List<string> Effects
            => StateService.Effects.spawnBuildingOnDeathEffects;

        private void Start()
        {
            PrepareForEvents();
        }

        private void PrepareForEvents()
        {
            VillagersService.OnVillagerRemoved
                .Where(v => v.state.lossType == VillagerLossType.Death)
                .Subscribe(OnVillagerDied)
                .AddTo(this);
        }

        private void OnVillagerDied(Villager villager)
        {
            foreach (string effectName in Effects)
            {
                // Effects are resolved by name on each death, and each rolls on its own, so one
                // death can spawn several buildings.
                EvaluateEffect(
                    Settings.GetEffect(effectName) as
                        SpawnBuildingOnDeathEffectModel, villager);
            }
        }

        private void EvaluateEffect(SpawnBuildingOnDeathEffectModel effect,
            Villager villager)
        {
            if (!RNG.Roll(effect.chance))
            {
                return;
            }

            SpawnBuilding(effect.building, GetBestFieldFor(villager));
        }

        private void SpawnBuilding(BuildingModel toSpawn, Vector2Int field)
        {
            if (field == Constants.Vector2IntNone)
            {
                return;
            }

            ClearBuildingsFor(field);
            buildingCreator.CreateCompletedBuilding(toSpawn, field, 0);
        }

        /// <summary>
        /// Given CanSpawnOn, a non-empty field here holds a road, which is removed before the new
        /// building is placed.
        /// </summary>
        private void ClearBuildingsFor(Vector2Int field)
        {
            if (MapService.IsFieldEmpty(field))
            {
                return;
            }

            (MapService.GetObjectOn(field) as Building).Remove(false);
        }

        private Vector2Int GetBestFieldFor(Villager villager)
        {
            Vector2Int field = villager.Position.ToGrid();
            if (CanSpawnOn(field))
            {
                return field;
            }

            // Scans the 3x3 block around the field, x outer and y inner, so (-1,-1) is tried
            // first. It returns Vector2IntNone when every field is blocked or off the map.
            for (int x = -1; x <= 1; x++)
            {
                for (int y = -1; y <= 1; y++)
                {
                    if (CanSpawnOn(field + new Vector2Int(x, y)))
                    {
                        return field + new Vector2Int(x, y);
                    }
                }
            }

            return Constants.Vector2IntNone;
        }

        private bool CanSpawnOn(Vector2Int field)
        {
            if (!MapService.InBounds(field))
            {
                return false;
            }

            // A road counts as free because ClearBuildingsFor removes it before spawning.
            return MapService.IsFieldEmpty(field)
                   || MapService.GetObjectOn(field) is Road;
        }

        private readonly BuildingCreator buildingCreator = new BuildingCreator();
    }
}
