/*
 * Shows one dismissible alert while trade routes are finished and waiting. A preference enables
 * it, and it is active in every game. Another preference forces it even when routes are
 * auto-collected, and also makes unseen completed routes count. Clicking opens the trade routes
 * popup.
 */
using System.Linq;
using Rendania.Model.State;
using UnityEngine;

namespace Rendania.Services.Monitors
{
    public class TradeRoutesMonitor : GameMonitor
    {
        private MonitorAlert current;

        protected override void OnInit()
        {
        }

        protected override bool IsEnabled() => Serviceable.ClientPrefsService.AlertsTradeRouteCompleted.Value;

        protected override bool ShouldBeActive() => true;

        protected override void OnSlowUpdate()
        {
            CheckForHiding();
            CheckForShowing();
        }

        void CheckForHiding()
        {
            if ( !IsShowing() )
                return;

            if ( ShouldHide() )
                HideAlert();
        }

        void CheckForShowing()
        {
            if ( IsShowing() )
                return;

            if ( !IsEnabled() )
                return;

            if ( ShouldShow() )
                ShowAlert( CreateAlert() );
        }

        /// <summary>
        /// Hiding ignores auto-collect, so an alert shown before auto-collect was turned on stays
        /// until no routes remain to complete.
        /// </summary>
        bool ShouldHide() => !IsEnabled() || CountRoutesToComplete() == 0;

        int CountRoutesToComplete()
        {
            // A route counts as completed when its progress has reached 1.
            var actuallyCompleted = Serviceable.StateService.Trade.routes.Count( r => r.progress >= 1 );
            var completedSeen = Serviceable.TradeRoutesService.CountUnseenCompletedTradeRoutes();

            if ( !Serviceable.ClientPrefsService.AlertsForceTradeRouteCompleted.Value )
                return actuallyCompleted;

            // In forced mode the larger of the two counts is used. With 0 routes at full progress
            // but 2 unseen completed ones, the result is 2 and the alert can show.
            return Mathf.Max( actuallyCompleted, completedSeen );
        }

        /// <summary>
        /// Auto-collect from saved preferences blocks showing only when the force preference is
        /// off.
        /// </summary>
        bool IsSuppresedByAutoCollect()
        {
            if ( Serviceable.ClientPrefsService.AlertsForceTradeRouteCompleted.Value )
                return false;

            return Serviceable.StateService.Prefs.autoCollectTradeRoutes;
        }

        bool ShouldShow() => IsEnabled() && !IsSuppresedByAutoCollect() && CountRoutesToComplete() > 0;

        void ShowAlert( MonitorAlert alert )
        {
            current = alert;
            AddAlert( alert );
        }

        void HideAlert()
        {
            RemoveAlert( current );
            current = null;
        }

        MonitorAlert CreateAlert()
        {
            return new MonitorAlert
            {
                severity = Config.tradeRouteCompletedSeverity,
                icon = Config.tradeRouteCompletedIcon,
                text = Config.tradeRouteCompletedAlert.Text,
                canBeDismissed = true,
                showTime = GetShowTime(),
                clickCallback = OnAlertClicked,
            };
        }

        void OnAlertClicked( MonitorAlert alert )
        {
            Serviceable.GameBlackboardService.TradeRoutesPopupRequested.OnNext( true );
        }

        bool IsShowing() => current != null;
    }
}
