/*
 * Manages the grid of map fields and the objects placed on them. It covers field and object
 * lookup, placing and removing, placement checks, traversability and bounds tests. Most queries
 * come as both Vector2Int and x, y overloads over the same fields. SetNewGrid replaces the whole
 * Map of Field at once.
 */
using Rendania.Buildings;
using Rendania.Controller.Generator;
using Rendania.View;
using System.Collections.Generic;
using UnityEngine;

namespace Rendania.Services
{
    public interface IMapService : IGameService, IService
    {
        Map<Field> Fields { get; }

        Field GetField(Vector2Int pos);
        Field GetField(int x, int y);
        IMapObject GetObjectOn(Vector2Int pos);
        IMapObject GetObjectOn(int x, int y);

        void SetNewGrid(Map<Field> grid);
        void PlaceOnGrid(IMapObject mapObject);
        void RemoveFromGrid(IMapObject mapObject);

        /// <summary>
        /// This check works from a model alone, with a target field and rotation, so it needs no
        /// instantiated object. The map-object overload adds a GridCheck.
        /// </summary>
        bool CanPlaceOnGrid(IMapObjectModel model, Vector2Int field, int rotation);
        bool CanPlaceOnGrid(IMapObject mapObject, Vector2Int field, int rotation, GridCheck check);
        bool IsFieldAvailableFor(IMapObject mapObject, int x, int y, int rotation, GridCheck check);
        bool IsFieldEmpty(int x, int y);
        bool IsFieldEmpty(Vector2Int field);

        void SetTraversable(int x, int y, bool traversable);
        void SetTraversable(Vector2Int field, bool traversable);
        /// <summary>
        /// The list overload sets one traversable value for every field given.
        /// </summary>
        void SetTraversable(List<Vector2Int> fields, bool traversable);
        bool IsTraversable(int x, int y);
        bool IsTraversable(Vector2Int field);
        bool InBounds(int x, int y);
        bool InBounds(Vector2Int field);
        /// <summary>
        /// Overload that takes a world Vector3 position instead of grid coordinates.
        /// </summary>
        bool InBounds(Vector3 position);
    }
}
