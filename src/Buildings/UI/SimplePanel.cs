/*
 * Building panel with no content beyond the base building setup. Show only passes the building on,
 * and OnUpdate does nothing.
 */
namespace Rendania.Buildings.UI
{
    public class SimplePanel : BuildingPanel
    {
        public static SimplePanel Instance;

        void Awake() => Instance = this;

        public void Show(Building building)
        {
            SetUpBuilding(building);
        }

        protected override void OnUpdate()
        {
        }
    }
}
