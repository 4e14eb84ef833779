/*
 * Shows a dismissible alert when reputation rewards have been waiting to be collected. It stays
 * active through the flagged tutorials or until enough games are won. A counter of slow updates
 * with pending rewards drives a show delay. The alert hides as soon as nothing is pending.
 * Clicking points at the rewards button during tutorials, or otherwise opens the rewards popup.
 */
using UnityEngine;

namespace Rendania.Services.Monitors
{
    public class ReputationRewardsMonitor : GameMonitor
    {
        private MonitorAlert current;
        private float timeWithRewards;

        protected override void OnInit()
        {
        }

        protected override bool IsEnabled() => true;

        protected override bool ShouldBeActive() =>
            ShouldBeActiveForFlags(
                Config.reputationRewardsForceForFirstTut,
                Config.reputationRewardsForceForSecondTut )
            || GetWonGamesAmount() < Config.reputationRewardsActiveUntilWinGames;

        protected override void OnSlowUpdate()
        {
            UpdateTime();
            CheckForHiding();
            CheckForShowing();
        }

        /// <summary>
        /// Adds one per slow update rather than elapsed time, so the show delay is measured in
        /// updates. The counter drops to 0 whenever nothing is pending or the tutorial phase is
        /// before BookOfLawAndTraderQuest.
        /// </summary>
        void UpdateTime() => timeWithRewards = AnyRewardsPending() && ShouldCountTime()
            ? timeWithRewards + 1
            : 0;

        void CheckForHiding()
        {
            if ( !IsShowing() )
                return;

            // Hiding ignores the delay counter: an alert already shown stays while any reward is
            // pending.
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

            return timeWithRewards >= Config.reputationRewardsShowDelay && AnyRewardsPending();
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
                severity = Config.reputationRewardSeverity,
                icon = Config.reputationRewardIcon,
                text = Config.reputationRewardsAlert.Text,
                description = Config.reputationRewardsDescription.Text,
                canBeDismissed = true,
                showTime = GetShowTime(),
                clickCallback = OnAlertClicked,
            };
        }

        void OnAlertClicked( MonitorAlert alert )
        {
            // Within any tutorial for the current biome, a click highlights the button instead of
            // opening the popup.
            if ( Serviceable.TutorialService.IsAnyTutorial( Serviceable.Biome ) )
            {
                RequestIndicator( MonitorIndicatorLocation.ReputationRewardsButton );
                return;
            }

            Serviceable.ReputationRewardsService.RequestPopup();
        }

        bool IsShowing() => current != null;

        bool AnyRewardsPending() => Serviceable.ReputationRewardsService.RewardsToCollect.Value > 0;

        bool ShouldCountTime() => Serviceable.TutorialService.Phase.Value >= Tutorial.Model.TutorialPhase.BookOfLawAndTraderQuest;
    }
}
