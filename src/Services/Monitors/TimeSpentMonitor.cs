/*
 * Publishes an hourly news item about time spent in the current session. Each slow update compares
 * the whole-hour count of session time with that of the previous update and posts when it rises.
 * The last check time is saved even when the preference is off.
 */
using UnityEngine;

namespace Rendania.Services.Monitors
{
    public class TimeSpentMonitor : GameMonitor
    {
        private float lastCheck;

        private float TimeSpent => Serviceable.MetaStateService.Stats.timeSpentInCurrentSession;

        protected override void OnInit()
        {
        }

        protected override bool IsEnabled() => Serviceable.ClientPrefsService.AlertsTimeSpent.Value;

        protected override void OnSlowUpdate()
        {
            CheckForShowing();
            SaveCheckTime();
        }

        void CheckForShowing()
        {
            if ( !IsEnabled() )
                return;

            if ( ShouldShow() )
                ShowAlert();
        }

        void ShowAlert()
        {
            // Dividing the seconds by 3600 and flooring gives whole hours; 7300 seconds reports 2.
            Serviceable.NewsService.PublishNews( GetText( Config.timeSpentAlert.key, Mathf.FloorToInt( TimeSpent / 3600 ) ),
                                   AlertSeverity.Info );
        }

        bool ShouldShow()
        {
            var lastCheckHours = Mathf.FloorToInt( lastCheck / 3600 );

            // lastCheck starts at 0, so a session already past an hour posts on the first update.
            // With 3590 seconds before and 3610 now, 1 > 0 posts once.
            return Mathf.FloorToInt( TimeSpent / 3600 ) > lastCheckHours;
        }

        /// <summary>
        /// Saving even while disabled keeps a later re-enable from posting hours that passed while
        /// the preference was off.
        /// </summary>
        void SaveCheckTime() => lastCheck = TimeSpent;
    }
}
