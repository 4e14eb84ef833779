/*
 * Finds walkable routes between world fields with a uniform-cost search, where blocked or
 * unrevealed fields cannot be entered and each step adds the entered field's pathfinding cost.
 * GetPath runs the search into shared frontier, cost and parent tables, then walks the parent
 * links back from the goal. InRange and PathExist build on GetPath. The tables are instance fields
 * reused and cleared by every search.
 */
using System.Collections.Generic;
using Rendania.WorldMap;

namespace Rendania.Services.World
{
    public class WorldPathfindingService : Service, IWorldPathfindingService
    {
        readonly PriorityQueue<WorldField> frontier = new PriorityQueue<WorldField>();
        readonly Dictionary<WorldField, float> costSoFar = new Dictionary<WorldField, float>();
        readonly Dictionary<WorldField, WorldField> cameFrom = new Dictionary<WorldField, WorldField>();

        public List<WorldField> GetPath(UnityEngine.Vector3Int from, UnityEngine.Vector3Int to)
            => GetPath(Serviceable.WorldMapService.GetField(from), Serviceable.WorldMapService.GetField(to));

        public List<WorldField> GetPath(WorldField from, WorldField to)
        {
            // A field is always a path to itself. This happens before the walkability check, so
            // even a blocked field returns a one-element path.
            if (from == to)
                return new List<WorldField> { from };
            if (!CanMoveTo(from) || !CanMoveTo(to))
                return null;

            CreateSteps(from, to);

            // The goal never got a parent, so no route exists.
            if (!cameFrom.ContainsKey(to))
                return null;

            return CreatePathFromSteps(from, to);
        }

        void CreateSteps(WorldField start, WorldField goal)
        {
            frontier.Clear();
            frontier.Enqueue(start, 0);
            cameFrom.Clear();
            // The null parent marks the start. The path walk stops at the start before it would
            // read this entry.
            cameFrom[start] = null;
            costSoFar.Clear();
            costSoFar[start] = 0;

            while (frontier.Count > 0)
            {
                WorldField current = frontier.Dequeue();

                // The search stops as soon as the goal is dequeued, so the other tables may be
                // only partly filled.
                if (current == goal)
                    break;

                foreach (WorldField next in current.AdjacentFields)
                {
                    if (!CanMoveTo(next))
                        continue;

                    float cost = costSoFar[current] + next.GetPathfinidngCost();
                    // Only a strictly cheaper route updates a field. The old queue entry stays in
                    // place, so a field can be dequeued more than once.
                    if (!costSoFar.ContainsKey(next) || cost < costSoFar[next])
                    {
                        costSoFar[next] = cost;
                        frontier.Enqueue(next, cost);
                        cameFrom[next] = current;
                    }
                }
            }
        }

        bool CanMoveTo(WorldField field)
        {
            if (Serviceable.WorldStateService.IsBlocked(field.State))
                return false;

            return Serviceable.WorldMapService.IsRevealed(field.CubicPos);
        }

        List<WorldField> CreatePathFromSteps(WorldField from, WorldField to)
        {
            WorldField step = to;
            List<WorldField> path = new List<WorldField>();
            while (step != from)
            {
                // Fields are collected from goal to start and then reversed, giving a list ordered
                // from `from` to `to` with both ends included.
                path.Add(step);
                step = cameFrom[step];
            }
            path.Add(from);
            path.Reverse();

            return path;
        }

        int GetHeuristic(WorldField field1, WorldField field2)
            => WorldMapUtils.CubicDistanceTo(field1.CubicPos, field2.CubicPos);

        public bool InRange(WorldField from, WorldField to, int range)
        {
            // Straight cubic distance is checked first, which skips the search for targets that
            // are obviously too far.
            if (WorldMapUtils.CubicDistanceTo(from.CubicPos, to.CubicPos) > range)
                return false;

            List<WorldField> path = GetPath(from, to);
            // Path steps are the field count minus one and must be strictly below range. For
            // example, with range 3, a 4-field path has 3 steps and fails.
            return path != null && path.Count - 1 < range;
        }

        public bool PathExist(WorldField from, WorldField to) => GetPath(from, to) != null;
    }
}
