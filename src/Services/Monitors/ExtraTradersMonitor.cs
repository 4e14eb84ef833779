/*
 * Raises one alert per extra trader visit held in the trade state while the trader-arrived alert
 * preference is on. Each OnSlowUpdate pass walks every visit, first hiding its alert if the
 * preference was turned off, then adding one if none is shown yet. The current dictionary maps
 * each visit to its alert and is the only record of what is showing. A removed-trader event from
 * the trade service clears the matching alert outside the update loop, and clicking an alert
 * focuses the building whose id the visit stores as sourceId.
 */
namespace Rendania.Services.Monitors
{
    using Model.State;
    using System.Collections.Generic;
    using System.Linq;
    using UniRx;

    public class ExtraTradersMonitor : GameMonitor
    {
        protected override void OnInit()
        {
            // The Where filter matters because HideAlert indexes current directly and would throw
            // KeyNotFoundException for a visit that never had an alert.
            Serviceable.TradeService
                .OnExtraTraderRemoved
                .Where(IsShowing)
                .Subscribe(HideAlert)
                .AddTo(disposables);
        }

        protected override bool IsEnabled()
        {
            return Serviceable.ClientPrefsService.AlertsTraderArrived.Value;
        }

        protected override void OnSlowUpdate()
        {
            foreach (TraderVisitState visit in Serviceable.StateService.Trade.extraVisits)
                UpdateVisit(visit);
        }

        void UpdateVisit(TraderVisitState visit)
        {
            CheckForHiding(visit);
            CheckForShowing(visit);
        }

        void CheckForHiding(TraderVisitState visit)
        {
            if (!IsShowing(visit))
                return;

            if (!IsEnabled())
                HideAlert(visit);
        }

        void CheckForShowing(TraderVisitState visit)
        {
            if (IsShowing(visit))
                return;
            if (!IsEnabled())
                return;

            if (ShouldShow(visit))
                ShowAlert(visit, CreateAlert(Serviceable.TradeService.GetTrader(visit)));
        }

        void ShowAlert(TraderVisitState visit, MonitorAlert alert)
        {
            current[visit] = alert;
            AddAlert(alert);
        }

        void HideAlert(TraderVisitState visit)
        {
            RemoveAlert(current[visit]);
            current.Remove(visit);
        }

        MonitorAlert CreateAlert(Model.Trade.TraderModel trader)
        {
            return new()
            {
                severity = Config.traderSeverity,
                icon = trader.newsIcon,
                text = GetText(Config.extraTraderAlert.key, trader.displayName.Text),
                canBeDismissed = true,
                showTime = GetShowTime(),
                clickCallback = OnAlertClicked,
            };
        }

        void OnAlertClicked(MonitorAlert alert)
        {
            Focus(GetTargetFormAlert(alert));
        }

        Buildings.Building GetTargetFormAlert(MonitorAlert alert)
        {
            // First throws InvalidOperationException if no visit maps to this alert, so the alert
            // must still be in current when it is clicked.
            int sourceId = current.First(pair => pair.Value == alert).Key.sourceId;
            // The visit's source building may have been removed since; returning null then makes
            // Focus do nothing.
            if (!Serviceable.BuildingsService.HasBuilding(sourceId))
                return null;

            return Serviceable.BuildingsService.GetBuilding(sourceId);
        }

        void Focus(Buildings.Building building)
        {
            if (building == null)
                return;

            Serviceable.GameInputService.Focus(building, true);
        }

        bool IsShowing(TraderVisitState visit)
        {
            return current.ContainsKey(visit);
        }

        bool ShouldShow(TraderVisitState visit)
        {
            // Showing state is the only condition, so any visit without an alert gets one on the
            // next pass while enabled.
            return !IsShowing(visit);
        }

        readonly Dictionary<TraderVisitState, MonitorAlert> current = new();
    }
}
