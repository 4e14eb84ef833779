/*
 * Shows a dismissible alert when a cornerstone pick is waiting, after it has waited a configured
 * delay. The player preference and the tutorial or win-count activity rules gate it. Pending time
 * builds up from the slow-update delta, resets to zero when no pick is waiting, and gates only
 * showing. Hiding follows the pending state alone.
 */
using UnityEngine;

namespace Rendania.Services.Monitors
{
    public class SeasonRewardsMonitor : GameMonitor
    {
        private MonitorAlert current;
        private float timeWithRewards;

        protected override void OnInit()
        {
        }

        protected override bool IsEnabled() => Serviceable.ClientPrefsService.AlertsSeasonRewards.Value;

        protected override bool ShouldBeActive() =>
            ShouldBeActiveForFlags(
                Config.seasonRewardsForceForFirstTut,
                Config.seasonRewardsForceForSecondTut )
            || GetWonGamesAmount() < Config.seasonRewardsActiveUntilWinGames;

        protected override void OnSlowUpdate()
        {
            UpdateTime();
            CheckForHiding();
            CheckForShowing();
        }

        /// <summary>
        /// Accumulates real slow-update time while a pick is pending. With a delta of 2 and a delay
        /// of 10, the alert can show on the fifth pending update. Any update without a pick resets
        /// the total to 0.
        /// </summary>
        void UpdateTime() => timeWithRewards = AnyRewardsPending() ? timeWithRewards + GetSlowDeltaTime() : 0;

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

        bool ShouldHide() => !IsEnabled() || !AnyRewardsPending();

        bool ShouldShow()
        {
            if ( !IsEnabled() )
                return false;

            // The pending check is repeated here because the counter may already be past the delay
            // while the pick was just taken in this same update.
            return timeWithRewards >= Config.seasonRewardsShowDelay && AnyRewardsPending();
        }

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
                severity = Config.seasonRewardsSeverity,
                icon = Config.seasonRewardsIcon,
                text = Config.seasonRewardsAlert.Text,
                description = Config.seasonRewardsDescription.Text,
                canBeDismissed = true,
                showTime = GetShowTime(),
                clickCallback = OnAlertClicked,
            };
        }

        void OnAlertClicked( MonitorAlert alert )
        {
            // During a tutorial a click only highlights the season rewards button; otherwise it
            // requests the rewards popup through the blackboard.
            if ( Serviceable.TutorialService.IsAnyTutorial( Serviceable.Biome ) )
            {
                RequestIndicator( MonitorIndicatorLocation.SeasonRewardsButton );
                return;
            }

            Serviceable.GameBlackboardService.OnRewardsPopupRequested.OnNext();
        }

        bool IsShowing() => current != null;

        /// <summary>
        /// A non-null current pick from the cornerstones service is what counts as a pending
        /// reward.
        /// </summary>
        bool AnyRewardsPending() => Serviceable.CornerstonesService.GetCurrentPick() != null;
    }
}
