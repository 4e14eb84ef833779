/*
 * Base panel for production buildings. SetUpProductionBuilding records the building, runs the
 * general building setup and subscribes to the building's production-finished stream. Each
 * finished production is mapped to its worker's index in the building's Workers array and handed
 * to the subclass, so the matching slot can play its effect. Hide ends the subscription; the tabs
 * panel and effects tab are optional references.
 */
namespace Rendania.Buildings.UI
{
    using System;
    using UniRx;
    using UnityEngine;
    using UnityEngine.Assertions;

    public abstract class ProductionBuildingPanel : BuildingPanel
    {
        [Header("Optional Refs")]
        [SerializeField] protected BuildingTabsPanel tabsPanel;
        [SerializeField] private BuildingPanelTab effectsTab;
        
        private IDisposable productionEvent;
        private ProductionBuilding productionBuilding;


        #region SetUp
        protected override void Start()
        {
            base.Start();
            StartTabs();
        }
        
        private void StartTabs()
        {
            if (tabsPanel != null)
                tabsPanel.StartTabs(this);
        }

        protected void SetUpProductionBuilding(ProductionBuilding productionBuilding)
        {
            this.productionBuilding = productionBuilding;
            SetUpBuilding(productionBuilding);
            WatchForProductionFinished();
        }
        #endregion

        #region Production
        public override void Hide()
        {
            // The subscription is dropped before the base hide so no finish effects play on a
            // closed panel.
            DisposeProductionEvent();
            base.Hide();
        }

        private void WatchForProductionFinished()
        {
            // Disposing first keeps a panel reused for another building from still receiving the
            // previous building's events.
            productionEvent?.Dispose();
            productionEvent = productionBuilding.OnProductionFinished
                .Subscribe(ShowProductionFinished);
        }
        
        private void ShowProductionFinished(ProductionState production)
        {
            // A production whose worker is not in Workers gives -1 and is ignored, so no slot is
            // addressed out of range.
            int index = Array.IndexOf(productionBuilding.Workers, production.worker);
            if (index >= 0)
                ShowProductionFinished(index, production.multiplier);
        }

        private void DisposeProductionEvent()
        {
            productionEvent?.Dispose();
            productionEvent = null;
        }

        protected abstract void ShowProductionFinished(int index, int multiplier);
        #endregion

        #region Tabs
        protected virtual void SetUpTabs()
        {
            SetUpEffectsTab();
        }
        
        private void SetUpEffectsTab()
        {
            // The effects tab is shown or hidden according to the base panel's
            // ShouldEnableEffectsPanel.
            if (effectsTab != null)
                tabsPanel.SwitchTab(effectsTab, ShouldEnableEffectsPanel());
        }
        #endregion

        #region Editor
        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            
            this.EnsureComponent(tabsPanel, out tabsPanel, "Content/TabsPanel");
            this.EnsureComponent(effectsTab, out effectsTab, "Content/TabsPanel/Effects");
        }
        #endregion
    }
}
