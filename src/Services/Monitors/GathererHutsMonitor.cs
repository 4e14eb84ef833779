/*
 * Warns about gatherer huts that have stood idle with workers for longer than a configured delay
 * while the no-deposits preference is on. Each pass over the huts runs four steps in order. It
 * drops huts from queue once they have deposits again and queues newly idle huts with the current
 * game time. It then hides alerts that are resolved or disabled, and finally shows alerts for
 * queued huts whose delay has run out. queue holds the time each hut started waiting and current
 * holds its alert, and a removal event clears the alert of a demolished hut.
 */
namespace Rendania.Services.Monitors
{
    using Buildings;
    using System.Collections.Generic;
    using System.Linq;
    using UniRx;

    public class GathererHutsMonitor : GameMonitor
    {
        protected override bool IsEnabled()
        {
            return Serviceable.ClientPrefsService.AlertsNoDeposits.Value;
        }

        protected override void OnInit()
        {
            Serviceable.GameBlackboardService.FinishedBuildingRemoved
                .Where(building => building is GathererHut)
                .Subscribe(GathererHutRemoved)
                .AddTo(disposables);
        }

        void GathererHutRemoved(Building building)
        {
            GathererHut hut = building as GathererHut;
            if (IsShowing(hut))
                HideAlert(hut);
        }

        protected override void OnSlowUpdate()
        {
            foreach (GathererHut hut in Serviceable.BuildingsService.GathererHuts.Values)
                UpdateHut(hut);
        }

        void UpdateHut(GathererHut hut)
        {
            CheckForDequeue(hut);
            CheckForQueue(hut);

            CheckForHiding(hut);
            CheckForShowing(hut);
        }

        void CheckForDequeue(GathererHut hut)
        {
            if (!IsQueued(hut))
                return;

            // Runs before hiding, so a hut that regained deposits leaves the queue in the same
            // pass in which CheckForHiding removes its alert.
            if (!HasNoDeposits(hut))
                queue.Remove(hut);
        }

        void CheckForQueue(GathererHut hut)
        {
            if (IsShowing(hut) || IsQueued(hut))
                return;

            // Queueing ignores the preference. While alerts are off, waiting time still
            // accumulates, so an alert can appear on the first pass after the preference is turned
            // back on.
            if (HasNoDeposits(hut))
                queue.Add(hut, Serviceable.GameTime);
        }

        void CheckForHiding(GathererHut hut)
        {
            if (!IsShowing(hut))
                return;

            if (!IsEnabled() || !HasNoDeposits(hut))
                HideAlert(hut);
        }

        void CheckForShowing(GathererHut hut)
        {
            if (IsShowing(hut) || !IsQueued(hut))
                return;
            if (!IsEnabled())
                return;

            if (ShouldShow(hut))
                ShowAlert(hut, CreateAlert(hut));
        }

        void ShowAlert(GathererHut config, MonitorAlert hut)
        {
            current.Add(config, hut);
            AddAlert(hut);
        }

        void HideAlert(GathererHut hut)
        {
            RemoveAlert(current[hut]);
            current.Remove(hut);
        }

        MonitorAlert CreateAlert(GathererHut hut)
        {
            return new()
            {
                severity = Config.noNearbyDepostSeverity,
                icon = Config.noNearbyDepositIcon,
                text = GetText(Config.noNearbyDepostAlert.key, hut.BuildingModel.displayName),
                description = Config.noNearbyDepostDescription.Text,
                showTime = GetShowTime(),
                clickCallback = OnAlertClicked,
            };
        }

        void OnAlertClicked(MonitorAlert alert)
        {
            Focus(current.First(a => a.Value == alert).Key);
        }

        void Focus(GathererHut hut)
        {
            Serviceable.GameInputService.Focus(hut, true);
        }

        bool IsShowing(GathererHut hut)
        {
            return current.ContainsKey(hut);
        }

        bool HasNoDeposits(GathererHut hut)
        {
            // An idle hut with zero workers does not count, so unstaffed huts never queue or
            // alert.
            return hut.IsIdle && hut.CountWorkers() > 0;
        }

        bool IsQueued(GathererHut hut)
        {
            return queue.ContainsKey(hut);
        }

        bool ShouldShow(GathererHut hut)
        {
            // The comparison is strictly greater. With the hut queued at time 100 and a delay of
            // 30, no alert shows at 130, and one shows at any later time.
            return Serviceable.GameTime - queue[hut] > Config.noNearbyDepositDelay;
        }

        readonly Dictionary<GathererHut, MonitorAlert> current = new();
        readonly Dictionary<GathererHut, float> queue = new();
    }
}
