/*
 * Drag-to-build request that lays roads on the tiles the planner returns. A tile qualifies when it
 * is in bounds, its terrain type is in the model's allowed list, it is not a glade, and it is
 * either empty or holds a road of lower level than this model. In the upgrade case, the old road
 * is removed and a new one is placed. Qualifying tiles are counted before any road is built, and
 * one sound from the model's placed-sound set plays if the count is positive.
 */
using Rendania.Buildings;
using Rendania.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rendania.Controller.Generator
{
    public class RoadRequest : GroupRequest, IBuildingRequest
    {
        private readonly RoadModel model;

        public override BuildingModel Model => model;

        public RoadRequest(RoadModel model, RoadPlanner planner, Action onFinished) : base(planner, onFinished)
        {
            this.model = model;
        }

        protected override void Spawn(List<Vector2Int> positions)
        {
            // Counted before building, so upgrades and new roads placed in the loop do not change
            // the count.
            var spawned = positions.Count(CanSpawn);

            foreach (var position in positions)
            {
                if (CanSpawn(position))
                {
                    Spawn(position);
                }
            }

            if (spawned > 0)
            {
                SoundsManager.PlaySoundEffect(model.placedSound.GetNext());
            }
        }

        private bool CanSpawn(Vector2Int field)
        {
            // Example: a tile in an allowed terrain, not a glade, holding a level 1 road, with
            // this model at level 2, qualifies as an upgrade. If both roads were level 2, the tile
            // would be rejected.
            return HasCorrectType(field) && !IsGlade(field) && (IsGridEmpty(field) || IsUpgrade(field));
        }

        private bool IsGlade(Vector2Int field)
        {
            return GladesService.IsGlade(field);
        }

        private bool IsUpgrade(Vector2Int field)
        {
            // Strict less-than, so a road of equal or higher level is never replaced.
            return RoadsService.HasRoad(field) && RoadsService.GetRoad(field).model.level < model.level;
        }

        private bool HasCorrectType(Vector2Int field)
        {
            // InBounds is tested first, and && short-circuits, so GetField is never called for a
            // position outside the map.
            return MapService.InBounds(field) && model.allowedTerrains.Contains(MapService.GetField(field).Type);
        }

        /// <summary>
        /// Terrain and glade checks are not repeated here, so callers must filter with CanSpawn
        /// first, as the loop does. If the tile is neither empty nor an upgrade, nothing happens.
        /// </summary>
        protected void Spawn(Vector2Int field)
        {
            if (IsGridEmpty(field))
            {
                SpawnRoad(field);
                return;
            }
            if (IsUpgrade(field))
            {
                // The existing road is removed before the new one is placed on the same tile.
                RemoveOldRoad(RoadsService.GetRoad(field));
                SpawnRoad(field);
                return;
            }
        }

        private bool IsGridEmpty(Vector2Int field)
        {
            return MapService.IsFieldEmpty(field);
        }

        private void RemoveOldRoad(Road road)
        {
            road.Remove(true);
        }

        private void SpawnRoad(Vector2Int field)
        {
            var road = Instantiate(model.prefab);
            // Same state construction as for fields: a new unique id and the construction cost for
            // this model.
            road.SetUp(model, new RoadState(model, StateService.GetUniqueId(), 0, ConstructionService.GetConstructionCostFor(model)));
            road.Place(field.ToWorld());
        }
    }
}
