/*
 * Keeps a 2D array of placed roads and mirrors it onto the A* graph, tagging each road field's
 * node with the road model's path tag and restoring the default tag on removal. SetNewGrid must
 * run before any other call, because the array is created there. Actor speed is worked out from
 * the field the actor stands on: a road's own modifier on roads, otherwise full speed on empty or
 * traversable fields and half on fields holding a blocking object.
 */
using Rendania.Buildings;
using Rendania.Characters;
using Rendania.MapObjects;
using Pathfinding;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Services
{
    public class RoadsService : GameService, IRoadsService
    {
        /// <summary>
        /// defaultTag is the node tag written back when a road is removed.
        /// </summary>
        const uint defaultTag = 1, roadTag = 3;
        const float defaultModificator = 1f, blockingObjectsModificator = 0.5f;
        /// <summary>
        /// Shifts an integer field to its cell centre, so GetNearest finds the node for that cell
        /// rather than for a corner shared by four cells.
        /// </summary>
        readonly Vector3 filedCenterOffset = new Vector3(.5f,0,.5f);
        
        Road[,] roads;

        public void SetNewGrid(int width, int height) =>
            roads = new Road[width, height];

        /// <summary>
        /// No bounds check, so an out-of-grid field throws IndexOutOfRangeException; callers check
        /// InBounds first.
        /// </summary>
        public bool HasRoad(int x, int y) => roads[x, y] != null;

        /// <summary>
        /// Compares models, so two separate road objects of the same road type count as the same
        /// road.
        /// </summary>
        public bool HasSameRoad(int x, int y, Road road) =>
            roads[x, y] != null && roads[x, y].model == road.model;


        public void PlaceRoad(Road road)
        {
            // Floors the world x and z; for example, a road at (3.7, 0, 2.2) maps to cell (3, 2).
            var iso = CalculateIsoPosition(road.Position);

            if (DebugModes.Assertions)
                Assert.IsNull(roads[iso.x, iso.y]);

            SetRoad(iso.x, iso.y, road);
        }

        public void RemoveRoad(Road road)
        {
            var iso = CalculateIsoPosition(road.Position);

            if (DebugModes.Assertions)
                Assert.IsNotNull(roads[iso.x, iso.y]);

            SetRoad(iso.x, iso.y, null);
        }

        void SetRoad(int x, int y, Road road)
        {
            // The pathfinding tag and the array are updated together, so graph and grid agree on
            // which cells are roads.
            GetNode(x, y).Tag = road != null ? road.model.pathTag : defaultTag;
            roads[x, y] = road;
        }

        public float GetSpeedFor(Actor actor)
        {
            var field = actor.Position.ToGrid();
            // Off-grid actors get the non-road modifier for their field instead of indexing
            // outside the array.
            if (!InBounds(field.x, field.y))
                return GetSpeedFor(actor, null, field);
            return GetSpeedFor(actor, roads[field.x, field.y], field);
        }

        public bool InBounds(int x, int y) =>
            x >= 0 && y >= 0 && x < roads.GetLength(0) && y < roads.GetLength(1);

        float GetSpeedFor(Actor actor, Road road, Vector2Int field)
        {
            return Serviceable.EffectsService.GetActorSpeed(actor, road != null,
                road != null ? road.model.modificator : GetNonRoadModificator(field));
        }

        /// <summary>
        /// Returns 1 for an empty field or a traversable object and 0.5 for a blocking object, so
        /// actors crossing blocked cells move at half speed.
        /// </summary>
        float GetNonRoadModificator(Vector2Int field)
        {
            var obj = Serviceable.MapService.GetObjectOn(field);
            if (obj is null || obj.IsTraversable)
                return defaultModificator;
            else
                return blockingObjectsModificator;
        }

        GraphNode GetNode(int x, int y)
        {
            // Cell (x, y) is queried at world point (x + 0.5, 0, y + 0.5).
            var node = AstarPath.active.GetNearest(new Vector3(x,0,y)+filedCenterOffset).node;
            if (DebugModes.Assertions)
                Assert.IsNotNull(node, $"Can't find node for [{x},{y}]");
            return node;
        }

        static Vector2Int CalculateIsoPosition(Vector3 position) =>
            new Vector2Int(Mathf.FloorToInt(position.x), Mathf.FloorToInt(position.z));

        #region Serialization

        /// <summary>
        /// Like HasRoad(int, int), it does not check bounds.
        /// </summary>
        public bool HasRoad(Vector2Int field) => roads[field.x, field.y] != null;

        public Road GetRoad(Vector2Int field)
        {
            return roads[field.x, field.y];
        }

        #endregion
    }
}
