/*
 * Declares two queries: the list of fields from one field to another, and whether a field lies
 * within an int range.
 */
using System.Collections.Generic;
using Rendania.WorldMap;

namespace Rendania.Services.World
{
    /// <summary>
    /// Paths between world-map fields.
    /// </summary>
    public interface IWorldPathfindingService : IService
    {
        List<WorldField> GetPath(WorldField from, WorldField to);
        bool InRange(WorldField from, WorldField to, int range);
    }
}
