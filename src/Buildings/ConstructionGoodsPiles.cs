/*
 * Keeps one pooled pile per good name on a building under construction. The piles sit on a grid
 * that is the footprint minus one column and one row. Piles are placed in the order they first
 * arrive, filling rows from the high-y edge downward. They move together when the building moves
 * and go back to the pool on Dispose.
 */
using System.Collections.Generic;
using Rendania.Services;
using UnityEngine;

namespace Rendania.Buildings {
public class ConstructionGoodsPiles : Serviceable {

    Dictionary<string, GoodsPile> piles = new Dictionary<string, GoodsPile>();

    public void ShowGood(string goodName, int amount, Vector2Int buildingPos, Vector2Int buildingSize) {
        if (IsFull(buildingSize)) { return;  }
        if (!piles.ContainsKey(goodName)) {
            piles.Add(goodName, ItemsPoolService.GetPile(goodName, null));
            piles[goodName].transform.position = CalculatePositionFor(buildingPos, buildingSize).ToWorld();
        }
        piles[goodName].Show(amount);
    }

    public void UpdatePosition(Vector2Int buildingPos, Vector2Int buildingSize) {
        int index = 0;
        foreach (var pile in piles.Values) {
            pile.transform.position = CalculatePositionFor(buildingPos, buildingSize, index++).ToWorld();
        }
    }

    Vector2Int CalculatePositionFor(Vector2Int buildingPos, Vector2Int buildingSize) {
        int width = buildingSize.x - 1;
        int height = buildingSize.y - 1;
        // Count already includes the new pile. For a 3x3 building the grid is 2 wide: the first
        // pile lands at (0,2) and the third at (0,1).
        return buildingPos + new Vector2Int((piles.Count - 1) % width, height - (piles.Count - 1) / width);
    }

    Vector2Int CalculatePositionFor(Vector2Int buildingPos, Vector2Int buildingSize, int index) {
        int width = buildingSize.x - 1;
        int height = buildingSize.y - 1;
        return buildingPos + new Vector2Int(index % width, height - index / width);
    }

    /// <summary>
    /// Capacity is (x-1)*(y-1) piles, and any good beyond it is not shown. A footprint with a side
    /// of 1 therefore has no room for piles.
    /// </summary>
    bool IsFull(Vector2Int buildingSize) => piles.Count >= (buildingSize.x - 1) * (buildingSize.y - 1);

    public void Dispose() {
        foreach (var item in piles) {
            ItemsPoolService.ReleasePile(item.Key, item.Value);
        }
        piles.Clear();
    }

    public void Show() {
        foreach (var item in piles.Values) { item.SetActive(true); }
    }

    public void Hide() {
        foreach (var item in piles.Values) { item.SetActive(false); }
    }
}
}
