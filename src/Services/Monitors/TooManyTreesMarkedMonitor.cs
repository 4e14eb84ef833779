/*
 * Warns that too many trees are marked for cutting while any camp exists. It is active in flagged
 * tutorials or until enough games are won. Show and hide use separate thresholds so the alert does
 * not flicker around one value. Clicking highlights the button that unmarks trees.
 */
using System.Linq;

namespace Rendania.Services.Monitors
{
    public class TooManyTreesMarkedMonitor : GameMonitor
    {
        private MonitorAlert current;

        protected override void OnInit()
        {
        }

        protected override bool IsEnabled() => true;

        protected override bool ShouldBeActive() =>
            ShouldBeActiveForFlags(
                Config.tooManyTreesMarkedForceForFirstTut,
                Config.tooManyTreesMarkedForceForSecondTut )
            || GetWonGamesAmount() < Config.tooManyTreesMarkedActiveUntilWinGames;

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

            if ( ShouldShow() )
                ShowAlert( CreateAlert() );
        }

        /// <summary>
        /// Hiding does not check completed orders. An alert shown before the second order is done
        /// stays until camps vanish or the marked count drops.
        /// </summary>
        bool ShouldHide() => !IsEnabled() || !HaveAnyCamps() || FewTreesHighlightedToHide();

        bool ShouldShow()
        {
            if ( !IsEnabled() )
                return false;

            // After two or more completed orders, no new alert is raised.
            if ( IsSecondOrderFinished() )
                return false;

            return HaveAnyCamps() && ToManyTreesHighlightedToShow();
        }

        bool IsSecondOrderFinished() => Serviceable.OrdersService.CountCompletedOrders() >= 2;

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
                severity = Config.tooManyTreesMarkedSeverity,
                icon = Config.tooManyTreesMarkedIcon,
                text = Config.tooManyTreesMarkedAlert.Text,
                description = Config.tooManyTreesMarkedDescription.Text,
                showTime = GetShowTime(),
                clickCallback = OnAlertClicked,
            };
        }

        void OnAlertClicked( MonitorAlert alert )
        {
            RequestIndicator( MonitorIndicatorLocation.UnmarkTreesButton );
        }

        bool IsShowing() => current != null;

        /// <summary>
        /// Strict comparison: with a show threshold of 20, the alert needs 21 marked resources.
        /// </summary>
        bool ToManyTreesHighlightedToShow() =>
            Serviceable.ResourcesService.NaturalResources.Values.Count( r => r.IsMarked() )
            > Config.tooManyTreesMarkedMinToShow;

        /// <summary>
        /// Strict comparison against the lower threshold. If it were 10, the alert stays at 10
        /// marked and hides at 9. Between the two thresholds the current state holds.
        /// </summary>
        bool FewTreesHighlightedToHide() =>
            Serviceable.ResourcesService.NaturalResources.Values.Count( r => r.IsMarked() )
            < Config.tooManyTreesMarkedMinToHide;

        bool HaveAnyCamps() => Serviceable.BuildingsService.Camps.Count > 0;
    }
}
