/*
 * Watches single goods in storage from Config.goodsToMonitor. An entry is checked only while its
 * tutorial flags force it or while the player has won fewer games than its activeUntilWinGames. No
 * client preference gates these alerts, since IsEnabled always returns true and the show and hide
 * checks do not consult it. Thresholds work as in the other monitors: an alert shows at or below
 * minToAlert and hides at or above minToResolve, with alerts keyed by config in current.
 */
namespace Rendania.Services.Monitors
{
    using Model;
    using Model.Configs;
    using System.Collections.Generic;
    using System.Linq;

    public class GoodsMonitor : GameMonitor
    {
        protected override void OnInit()
        {
        }

        protected override bool IsEnabled()
        {
            return true;
        }

        protected override void OnSlowUpdate()
        {
            foreach (GoodMonitorConfig c in Config.goodsToMonitor)
            {
                if (ShouldBeActive(c))
                    UpdateGood(c);
            }
        }

        bool ShouldBeActive(GoodMonitorConfig config)
        {
            return ShouldBeActiveForFlags(config.forceForFirstTut, config.forceForSecondTut)
                || GetWonGamesAmount() < config.activeUntilWinGames;
        }

        void UpdateGood(GoodMonitorConfig config)
        {
            CheckForHiding(config);
            CheckForShowing(config);
        }

        void CheckForHiding(GoodMonitorConfig config)
        {
            if (!IsShowing(config))
                return;

            if (GetAmount(config) >= config.minToResolve)
                HideAlert(config);
        }

        void CheckForShowing(GoodMonitorConfig config)
        {
            if (IsShowing(config))
                return;

            if (GetAmount(config) <= config.minToAlert)
                ShowAlert(config, CreateAlert(config));
        }

        void ShowAlert(GoodMonitorConfig config, MonitorAlert alert)
        {
            current.Add(config, alert);
            AddAlert(alert);
        }

        void HideAlert(GoodMonitorConfig config)
        {
            RemoveAlert(current[config]);
            current.Remove(config);
        }

        MonitorAlert CreateAlert(GoodMonitorConfig config)
        {
            return new()
            {
                severity = config.severity,
                icon = config.icon,
                text = config.alert.Text,
                description = config.description.Text,
                showTime = GetShowTime(),
                clickCallback = OnAlertClicked,
            };
        }

        void OnAlertClicked(MonitorAlert alert)
        {
            ReactToMonitorClicked(current.First(a => a.Value == alert).Key);
        }

        void ReactToMonitorClicked(GoodMonitorConfig key)
        {
            // The two requests are independent, so an entry may open a building category, a goods
            // category, both or neither.
            if (key.categoryToOpen != null)
                Serviceable.GameBlackboardService.BuildingsCategoryRequested.OnNext(key.categoryToOpen);
            if (key.goodCategoryToOpen != null)
                Serviceable.GameBlackboardService.GoodsCategoryRequested.OnNext(key.goodCategoryToOpen);
        }

        int GetAmount(GoodMonitorConfig config)
        {
            // The amount is read by the good's name from the storage returned by the storage
            // service.
            return Serviceable.StorageService.GetStorage().GetAmount(config.good.Name);
        }

        bool IsShowing(GoodMonitorConfig config)
        {
            return current.ContainsKey(config);
        }

        readonly Dictionary<GoodMonitorConfig, MonitorAlert> current = new();
    }
}
