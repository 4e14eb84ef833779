/*
 * Holds the System.Random used for map generation, seeded through InitRandom, and records when the
 * map is generated.
 */
using System;

namespace Rendania.Services
{
    public interface IMapGenerationService : IGameService, IService
    {
        Random MapRandom { get; }

        void SetMapGenerated();
        void InitRandom(int seed);
        Random CreateMapRandom();
    }
}
