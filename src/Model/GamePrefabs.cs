/*
 * Holds the three effects played on a building when production finishes: extra slot, default slot
 * and no slot.
 */
using Rendania.Buildings.UI;
using UnityEngine;

namespace Rendania.Model
{
    [CreateAssetMenu (menuName = "Rendania/Settings/GamePrefabs")]
    public class GamePrefabs : SO
    {
        public BuildingProductionFinishedEffect extraProductionSlotEffect;
        public BuildingProductionFinishedEffect defaultProductionSlotEffect;
        public BuildingProductionFinishedEffect noProductionSlotEffect;
    }
}
