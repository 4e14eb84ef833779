/*
 * Warns about each farm that has no fields nearby while the no-farmfields alert preference is on.
 * Each OnSlowUpdate pass checks every farm in the buildings service. An alert is hidden once
 * fields appear or the preference is off, and it is created when the farm lacks fields and no
 * alert is showing. The current dictionary maps farms to their alerts, and a
 * finished-building-removed event drops the alert of a demolished farm, which the loop no longer
 * reaches. Clicking an alert focuses its farm.
 */
namespace Rendania.Services.Monitors
{
    using Buildings;
    using System.Collections.Generic;
    using System.Linq;
    using UniRx;

    public class FarmsMonitor : GameMonitor
    {
        protected override bool IsEnabled()
        {
            return Serviceable.ClientPrefsService.AlertsNoFarmfields.Value;
        }

        protected override void OnInit()
        {
            Serviceable.GameBlackboardService.FinishedBuildingRemoved
                .Where(building => building is Farm)
                .Subscribe(FarmRemoved)
                .AddTo(disposables);
        }

        void FarmRemoved(Building building)
        {
            // The stream is filtered to Farm before subscribing, so this cast yields a Farm here.
            Farm farm = building as Farm;
            if (IsShowing(farm))
                HideAlert(farm);
        }

        protected override void OnSlowUpdate()
        {
            foreach (Farm farm in Serviceable.BuildingsService.Farms.Values)
                UpdateFarm(farm);
        }

        void UpdateFarm(Farm farm)
        {
            CheckForHiding(farm);
            CheckForShowing(farm);
        }

        void CheckForHiding(Farm farm)
        {
            if (!IsShowing(farm))
                return;

            if (!IsEnabled() || farm.HasFieldsNearby)
                HideAlert(farm);
        }

        void CheckForShowing(Farm farm)
        {
            if (IsShowing(farm))
                return;
            if (!IsEnabled())
                return;

            if (!farm.HasFieldsNearby)
                ShowAlert(farm, CreateAlert(farm));
        }

        void ShowAlert(Farm config, MonitorAlert farm)
        {
            // Add throws on a duplicate farm; CheckForShowing rules that out by returning when the
            // farm is already showing.
            current.Add(config, farm);
            AddAlert(farm);
        }

        void HideAlert(Farm farm)
        {
            RemoveAlert(current[farm]);
            current.Remove(farm);
        }

        MonitorAlert CreateAlert(Farm farm)
        {
            return new()
            {
                severity = Config.noNearbyFieldsSeverity,
                icon = Config.noNearbyFieldsIcon,
                text = GetText(Config.noNearbyFieldsAlert.key, farm.BuildingModel.displayName),
                description = Config.noNearbyFieldsDescription.Text,
                showTime = GetShowTime(),
                clickCallback = OnAlertClicked,
            };
        }

        void OnAlertClicked(MonitorAlert alert)
        {
            // Looks up the farm by alert reference; First throws if the alert is no longer in
            // current.
            Focus(current.First(a => a.Value == alert).Key);
        }

        void Focus(Farm farm)
        {
            Serviceable.GameInputService.Focus(farm, true);
        }

        bool IsShowing(Farm farm)
        {
            return current.ContainsKey(farm);
        }

        readonly Dictionary<Farm, MonitorAlert> current = new();
    }
}
