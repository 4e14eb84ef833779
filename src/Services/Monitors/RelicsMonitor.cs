/*
 * Base for monitors that alert about relics only after a relic has needed attention for a while.
 * Subclasses decide which relics count and build the alerts. Each slow update walks every relic
 * through dequeue, queue, hide and show. The queue records the game time at which a relic started
 * to count, and the alert appears once the configured delay has passed. Removing a finished relic
 * building drops its alert at once.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings;
using UniRx;

namespace Rendania.Services.Monitors
{
    public abstract class RelicsMonitor : GameMonitor
    {
        protected readonly Dictionary<Relic, MonitorAlert> current = new();
        /// <summary>
        /// Holds the game time at which each relic began to be considered. An entry stays while the
        /// alert is shown and is removed once the relic stops counting.
        /// </summary>
        protected readonly Dictionary<Relic, float> queue = new();

        protected abstract bool ShouldBeConsidered( Relic relic );

        protected abstract MonitorAlert CreateAlert( Relic relic );

        protected override void OnInit()
        {
            Serviceable.GameBlackboardService.FinishedBuildingRemoved
               .Where( building => building is Relic )
               .Subscribe( RelicRemoved )
               .AddTo( disposables );
        }

        void RelicRemoved( Building building )
        {
            var relic = building as Relic;

            if ( IsShowing( relic ) )
                HideAlert( relic );
        }

        protected override void OnSlowUpdate()
        {
            foreach ( var relic in Serviceable.BuildingsService.Relics.Values )
                UpdateRelic( relic );
        }

        void UpdateRelic( Relic relic )
        {
            // The order matters: a relic that stops counting leaves the queue and loses its alert
            // in the same pass. A newly counting relic is queued before the show check, but it
            // cannot show yet because no time has passed.
            CheckForDequeue( relic );
            CheckForQueue( relic );
            CheckForHiding( relic );
            CheckForShowing( relic );
        }

        void CheckForDequeue( Relic relic )
        {
            if ( !IsQueued( relic ) )
                return;

            if ( !ShouldBeConsidered( relic ) )
                queue.Remove( relic );
        }

        void CheckForQueue( Relic relic )
        {
            if ( IsShowing( relic ) || IsQueued( relic ) )
                return;

            if ( ShouldBeConsidered( relic ) )
                queue.Add( relic, Serviceable.GameTime );
        }


        void CheckForHiding( Relic relic )
        {
            if ( !IsShowing( relic ) )
                return;

            if ( !ShouldBeConsidered( relic ) )
                HideAlert( relic );
        }

        void CheckForShowing( Relic relic )
        {
            if ( IsShowing( relic ) || !IsQueued( relic ) )
                return;

            if ( ShouldShow( relic ) )
                ShowAlert( relic, CreateAlert( relic ) );
        }

        void ShowAlert( Relic config, MonitorAlert relic )
        {
            current.Add( config, relic );
            AddAlert( relic );
        }

        void HideAlert( Relic relic )
        {
            RemoveAlert( current[relic] );
            current.Remove( relic );
        }

        protected void OnAlertClicked( MonitorAlert alert )
        {
            Focus( current.First( a => a.Value == alert ).Key );
        }

        void Focus( Relic relic )
        {
            Serviceable.GameInputService.Focus( relic );
        }

        bool IsShowing( Relic relic ) => current.ContainsKey( relic );

        bool IsQueued( Relic relic ) => queue.ContainsKey( relic );

        /// <summary>
        /// The comparison is strict. With a delay of 30 and a queue time of 100, the alert shows at
        /// game time 131 but not at 130.
        /// </summary>
        bool ShouldShow( Relic relic ) => Serviceable.GameTime - queue[relic] > Config.unresolvedRelicsShowDelay;
    }
}
