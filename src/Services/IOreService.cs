/*
 * Registers ore keyed by field position, with lookups by field or by x, y and all ore under a map
 * object. Subjects carry requests to highlight or unhighlight a mine.
 */
using Rendania.Buildings;
using Rendania.Characters.Villagers;
using Rendania.MapObjects;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace Rendania.Services
{
    public interface IOreService : IGameService, IService
    {
        Subject<Mine> OnHighlightRequested { get; }
        Subject<Mine> OnUnhiglightRequested { get; }

        Dictionary<Vector2Int, Ore> Ore { get; }
        /// <summary>
        /// Maps a string key to the list of mine models under it.
        /// </summary>
        Dictionary<string, List<MineModel>> MinesMatrix { get; }

        void Register(Ore ore);
        void Unregister(Ore ore);

        bool HasOre(Vector2Int field);
        bool HasOre(int x, int y);
        bool HasAvailableOre(Vector2Int field);
        Ore GetOre(Vector2Int field);
        Ore GetOre(int x, int y);
        Ore[] GetOreUnder(IMapObject mapObject);
    }
}
