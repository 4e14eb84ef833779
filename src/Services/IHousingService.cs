/*
 * Registers houses and keeps them in a sorted dictionary, with a list of houses under each int
 * key. It also checks whether a house lies in hearth range.
 */
using Rendania.Buildings;
using System.Collections.Generic;
using UnityEngine;

namespace Rendania.Services
{
    public interface IHousingService : IGameService, IService
    {
        SortedDictionary<int, List<House>> SortedHouses { get; }

        void Register(House house);
        void Unregister(House house);

        void HouseUpgraded(House house);
        
        bool IsInHearthRange(House house);

        /// <summary>
        /// Overload for a footprint given as a field position and size instead of a House.
        /// </summary>
        bool IsInHearthRange(Vector2Int field, Vector2Int size);
    }
}
