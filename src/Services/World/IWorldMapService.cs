/*
 * Declares the world map contract: a settable field dictionary, a shared System.Random, and
 * queries by position or field for picking, bounds, reveal, reach and difficulty, plus calls that
 * mark a city or reset generation.
 */
using System.Collections.Generic;
using Rendania.Model;
using Rendania.WorldMap;
using UnityEngine;

namespace Rendania.Services.World
{
    /// <summary>
    /// The world map's field lookup, its seeded RNG and the reveal and reach rules.
    /// </summary>
    public interface IWorldMapService : IService
    {
        Dictionary<Vector3Int, WorldField> FieldsMap { get; set; }
        /// <summary>
        /// Only a getter, so callers share one generator.
        /// </summary>
        System.Random MapRNG { get; }
        bool CanBePicked(Vector3Int cubicPos);
        bool CanBePicked(WorldField field);
        WorldField GetField(Vector3Int cubicPos);
        bool InBounds(Vector3Int cubicPos);
        bool HasAnyPathTo(WorldField field);
        WorldCityState FindLastTown();
        bool IsCapital(Vector3Int cubicPos);
        /// <summary>
        /// extraOffset defaults to 0, so callers may leave it out.
        /// </summary>
        bool IsRevealed(Vector3Int cubicPos, int extraOffset = 0);
        void SetAsCity(Vector3Int cubicPos, int population, int score);
        bool CanReachEvent(WorldField field);
        DifficultyModel GetMinDifficultyFor(WorldField field);
        void DebugForceNewCycle();
        void ResetGenerationStates();
    }
}
