/*
 * Sizes a production building's panel section to fit its content: a fixed base, one button
 * allowance each when the building can be moved or can sleep, and a fixed height per workplace,
 * never going below a minimum. SetUp computes the height once and applies it to the RectTransform.
 */
using UnityEngine;

namespace Rendania.Buildings.UI
{
    public class BuildngPanelSectionResizer : GameMB
    {
        [SerializeField] float minHeight = 300f;
        [SerializeField] float baseHeight = 100f;
        [SerializeField] float heightPerWorker = 50f;
        [SerializeField] float heightPerButton = 105f; 

        public void SetUp(ProductionBuilding building)
        {
            RectTransform.SetHeight(GetHeight(building));
        }

        private float GetHeight(ProductionBuilding building)
        {
            // With the default values, a building that can be moved, cannot sleep and has 3
            // workplaces gives 100 + 105 + 0 + 150 = 355, which is above 300; with no buttons and
            // no workplaces the result of 100 is raised to 300.
            return Mathf.Max(
                minHeight, 
                baseHeight 
                + GetMoveButtonHeight(building)
                + GetSleepButtonHeight(building)
                + GetWorkersHeight(building)
            );
        }

        private float GetMoveButtonHeight(ProductionBuilding building)
        {
            return GameMB.ConstructionService.CanBeMoved(building)
                ? heightPerButton
                : 0;
        }
        
        private float GetSleepButtonHeight(ProductionBuilding building)
        {
            return building.CanSleep()
                ? heightPerButton
                : 0;
        }

        private float GetWorkersHeight(ProductionBuilding building)
        {
            return building.Workplaces.Length * heightPerWorker;
        }
    }
}
