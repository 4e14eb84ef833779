/*
 * Raises one alert per entry in Config.goodsCategoriesToMonitor when the total of goods carrying
 * its tag runs low, gated by the AlertsLowFuel preference for every entry. Each entry has its own
 * thresholds: the alert appears at or below minToAlert and goes away only at or above
 * minToResolve. The current dictionary maps each config object to its alert. Clicking an alert
 * selects a building of the model named in the entry's toOpen.
 */
namespace Rendania.Services.Monitors
{
    using Model;
    using Model.Configs;
    using System.Collections.Generic;
    using System.Linq;

    public class GoodsCategoryMonitor : GameMonitor
    {
        protected override void OnInit()
        {
        }

        protected override bool IsEnabled()
        {
            return Serviceable.ClientPrefsService.AlertsLowFuel.Value;
        }

        protected override void OnSlowUpdate()
        {
            foreach (GoodCategoryMonitorConfig c in Config.goodsCategoriesToMonitor)
                UpdateCategory(c);
        }

        void UpdateCategory(GoodCategoryMonitorConfig config)
        {
            CheckForHiding(config);
            CheckForShowing(config);
        }

        void CheckForHiding(GoodCategoryMonitorConfig config)
        {
            if (!IsShowing(config))
                return;

            if (!IsEnabled() || GetAmount(config) >= config.minToResolve)
                HideAlert(config);
        }

        void CheckForShowing(GoodCategoryMonitorConfig config)
        {
            if (IsShowing(config))
                return;
            if (!IsEnabled())
                return;

            // With minToAlert 5 and minToResolve 20, a count of 4 raises the alert, and it stays
            // through a count of 12 until the count reaches 20.
            if (GetAmount(config) <= config.minToAlert)
                ShowAlert(config, CreateAlert(config));
        }

        void ShowAlert(GoodCategoryMonitorConfig config, MonitorAlert alert)
        {
            current.Add(config, alert);
            AddAlert(alert);
        }

        void HideAlert(GoodCategoryMonitorConfig config)
        {
            RemoveAlert(current[config]);
            current.Remove(config);
        }

        MonitorAlert CreateAlert(GoodCategoryMonitorConfig config)
        {
            return new()
            {
                severity = config.severity,
                text = config.alert.Text,
                icon = config.icon,
                description = config.description.Text,
                showTime = GetShowTime(),
                clickCallback = OnAlertClicked,
            };
        }

        void OnAlertClicked(MonitorAlert alert)
        {
            // First throws if the clicked alert is no longer mapped in current.
            OpenBuildingsPanel(current.First(a => a.Value == alert).Key);
        }

        void OpenBuildingsPanel(GoodCategoryMonitorConfig config)
        {
            Buildings.Building building = Serviceable.BuildingsService.Buildings.Values
                .FirstOrDefault(b => b.BuildingModel == config.toOpen);
            if (building != null)
                Serviceable.GameInputService.Pick(building);
        }

        int GetAmount(GoodCategoryMonitorConfig config)
        {
            return Serviceable.GoodsService.CountGoodsFrom(config.tag);
        }

        bool IsShowing(GoodCategoryMonitorConfig config)
        {
            return current.ContainsKey(config);
        }

        readonly Dictionary<GoodCategoryMonitorConfig, MonitorAlert> current = new();
    }
}
