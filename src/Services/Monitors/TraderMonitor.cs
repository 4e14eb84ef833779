/*
 * Shows one dismissible alert while the main trader is in the village, when the trader-arrived
 * preference is on. The icon and name come from the current main trader when the alert is created.
 * The alert hides once the trader leaves or the preference is turned off. Clicking focuses the
 * first trading post.
 */
using System.Linq;
using Rendania.Model.Trade;

namespace Rendania.Services.Monitors
{
    public class TraderMonitor : GameMonitor
    {
        private MonitorAlert current;

        protected override void OnInit()
        {
        }

        protected override bool IsEnabled() => Serviceable.ClientPrefsService.AlertsTraderArrived.Value;

        protected override void OnSlowUpdate()
        {
            CheckForHiding();
            CheckForShowing();
        }

        void CheckForHiding()
        {
            if ( !IsShowing() )
                return;

            // Hiding reuses the show condition, so the alert lasts exactly as long as the trader
            // stays and the preference remains on.
            if ( !IsEnabled() || !ShouldShow() )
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

        void ShowAlert( MonitorAlert alert )
        {
            current = alert;
            AddAlert( current );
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
                severity = Config.traderSeverity,
                icon = GetCurrentTrader().newsIcon,
                text = GetText( Config.traderAlert.key, GetCurrentTrader().displayName.Text ),
                canBeDismissed = true,
                showTime = GetShowTime(),
                clickCallback = OnAlertClicked,
            };
        }

        TraderModel GetCurrentTrader() => Serviceable.TradeService.GetCurrentMainTrader();

        void OnAlertClicked( MonitorAlert a ) => Focus( Serviceable.BuildingsService.TradingPosts.First().Value );

        void Focus( Buildings.TradingPost post ) => Serviceable.GameInputService.Focus( post );

        bool IsShowing() => current != null;

        bool ShouldShow() => Serviceable.TradeService.IsMainTraderInTheVillage();
    }
}
