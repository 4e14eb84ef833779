/*
 * Warns when the main hearth's fire is low while the low-fire preference is on. Every OnSlowUpdate
 * pass goes through all hearths, but only those reporting IsMainHearth are checked. An alert is
 * hidden when the fire recovers or the preference is off, and it is added when the fire is low and
 * no alert is showing. current maps each hearth to its alert, and a finished-building-removed
 * event clears the alert of a removed hearth. Clicking an alert focuses its hearth.
 */
namespace Rendania.Services.Monitors
{
    using Buildings;
    using System.Collections.Generic;
    using System.Linq;
    using UniRx;

    public class HearthsMonitor : GameMonitor
    {
        protected override bool IsEnabled()
        {
            return Serviceable.ClientPrefsService.AlertsLowFire.Value;
        }

        protected override void OnInit()
        {
            Serviceable.GameBlackboardService.FinishedBuildingRemoved
                .Where(building => building is Hearth)
                .Subscribe(HearthRemoved)
                .AddTo(disposables);
        }

        void HearthRemoved(Building building)
        {
            // The Where filter on the stream passes only hearths, so the as-cast gives a Hearth
            // here.
            Hearth hearth = building as Hearth;
            if (IsShowing(hearth))
                HideAlert(hearth);
        }

        protected override void OnSlowUpdate()
        {
            foreach (Hearth hearth in Serviceable.BuildingsService.Hearths.Values)
            {
                if (hearth.IsMainHearth())
                    UpdateHearth(hearth);
            }
        }

        void UpdateHearth(Hearth hearth)
        {
            CheckForHiding(hearth);
            CheckForShowing(hearth);
        }

        void CheckForHiding(Hearth hearth)
        {
            if (!IsShowing(hearth))
                return;

            if (!IsEnabled() || !hearth.IsFireLow())
                HideAlert(hearth);
        }

        void CheckForShowing(Hearth hearth)
        {
            if (IsShowing(hearth))
                return;
            if (!IsEnabled())
                return;

            if (hearth.IsFireLow())
                ShowAlert(hearth, CreateAlert(hearth));
        }

        void ShowAlert(Hearth config, MonitorAlert hearth)
        {
            // Add would throw on a hearth already in current; CheckForShowing returns first in
            // that case.
            current.Add(config, hearth);
            AddAlert(hearth);
        }

        void HideAlert(Hearth hearth)
        {
            RemoveAlert(current[hearth]);
            current.Remove(hearth);
        }

        MonitorAlert CreateAlert(Hearth hearth)
        {
            return new()
            {
                icon = Config.lowFireIcon,
                severity = Config.lowFireSeverity,
                text = GetText(Config.lowFireAlert.key, hearth.BuildingModel.displayName),
                description = Config.lowFireDescription.Text,
                showTime = GetShowTime(),
                clickCallback = OnAlertClicked,
            };
        }

        void OnAlertClicked(MonitorAlert alert)
        {
            // Finds the hearth by alert reference; First throws if the alert was already removed
            // from current.
            Focus(current.First(a => a.Value == alert).Key);
        }

        void Focus(Hearth hearth)
        {
            Serviceable.GameInputService.Focus(hearth, true);
        }

        bool IsShowing(Hearth hearth)
        {
            return current.ContainsKey(hearth);
        }

        readonly Dictionary<Hearth, MonitorAlert> current = new();
    }
}
