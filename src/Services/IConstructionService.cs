/*
 * An IGameService for placing buildings. It puts buildings on the grid and removes them, checks
 * fields, glades and map bounds, and prices construction as an array of goods. It also decides
 * whether a model is shown in the shop, can be built, or can be moved, moved between, or rotated
 * in place. The ShowNext and ShowPrev helpers step through buildings by name, with an optional
 * last id.
 */
using Rendania.Buildings;
using Rendania.Model;
using UnityEngine;

namespace Rendania.Services
{
  public interface IConstructionService : IGameService
  {
    Lockable MovingBetweenLock { get; }

    void PlaceOnGrid(Building building);
    void RemoveFromGrid(Building building);
    bool CanPlaceOnGrid(Building building);
    bool IsFieldAvailable(Building building, int x, int y);
    bool IsGridEmpty(int x, int y);
    /// <summary>
    /// Takes a position and a size as Vector2Int, so the check covers an area rather than one cell.
    /// </summary>
    bool IsNotOnGlade(Vector2Int isoPos, Vector2Int size);
    bool InBounds(IMapObject mapObject, Vector2Int newPos);
    Good[] GetConstructionCostFor(BuildingModel building);
    int GetShowIndex(Building building);
    void ShowNext(string name);
    void ShowNext(string name, int lastId);
    void ShowPrev(string name);
    void ShowPrev(string name, int lastId);
    bool CanShow(BuildingModel model);
    bool CanMoveBetween(BuildingModel model);
    bool ShouldShowInShop(BuildingModel model);
    bool CanBeMoved(BuildingModel model);
    bool CanBeMoved(Building building);
    bool CanBeRotatedInPlace(Building building);
    bool CanAffordMove(Building building);
    bool HasMovingCost(Building building);
    bool CanConstruct(BuildingModel model);
    int GetAggregatedAmount(BuildingModel model);
  }
}
