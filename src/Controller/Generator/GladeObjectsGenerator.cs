/*
 * Base class for generators that turn glade sockets into world-state objects. It holds the shared
 * map model, the world state and a random source seeded once per generator, so a given seed
 * repeats its draws.
 */
using Rendania.Model.State;
using Rendania.Services;
using UnityEngine;
using Random = System.Random;

namespace Rendania.Controller.Generator
{
    public abstract class GladeObjectsGenerator : Serviceable
    {
        protected readonly MapModel mapModel;
        protected readonly GameWorldState worldState;
        protected readonly Random rng;

        protected GladeObjectsGenerator(MapModel mapModel, GameWorldState worldState, int seed)
        {
            this.mapModel = mapModel;
            this.worldState = worldState;
            rng = new Random(seed);
        }

        protected GladeObjectState CreateGladeObject(Vector2Int field, string name, int rotation) =>
            new GladeObjectState { name = name, field = field, rotation = rotation };

        /// <summary>
        /// The first dimension of mapModel.Map is x and the second is y, so a 40x30 map accepts x
        /// 0..39 and y 0..29.
        /// </summary>
        protected bool InBounds(int x, int y) =>
            x >= 0 && y >= 0 && x < mapModel.Map.GetLength(0) && y < mapModel.Map.GetLength(1);
    }
}
