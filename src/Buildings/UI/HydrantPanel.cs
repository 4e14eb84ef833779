/*
 * Building panel for a hydrant that sets up the shared building header and a blight fuel panel on
 * Show, and has nothing to refresh per update.
 */
using Rendania.Model;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Rendania.Buildings.UI
{
    public class HydrantPanel : BuildingPanel
    {
        public static HydrantPanel Instance;

        [SerializeField] BlightFuelPanel fuelPanel;

        void Awake()
        {
            Instance = this;
        }

        public void Show(Hydrant hydrant)
        {
            SetUpBuilding(hydrant);
            SetUpFuelPanel();
        }

        private void SetUpFuelPanel()
        {
            fuelPanel.SetUp();
        }

        protected override void OnUpdate()
        {
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            EnsureComponent(fuelPanel, out fuelPanel, "Content/FuelPanel");
        }
    }
}
