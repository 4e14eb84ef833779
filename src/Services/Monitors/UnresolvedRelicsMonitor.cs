/*
 * Specializes the relic monitor to warn about relics whose assigned workers are not progressing.
 * It is active in the flagged tutorials or until enough games are won. The alert title names the
 * relic's building model.
 */
using Rendania.Buildings;

namespace Rendania.Services.Monitors
{
    public class UnresolvedRelicsMonitor : RelicsMonitor
    {
        protected override bool IsEnabled() => true;

        protected override bool ShouldBeActive() =>
            ShouldBeActiveForFlags(
                Config.unresolvedRelicsForceForFirstTut,
                Config.unresolvedRelicsForceForSecondTut )
            || GetWonGamesAmount() < Config.unresolvedRelicsUntilWinGames;

        protected override MonitorAlert CreateAlert( Relic relic )
        {
            return new MonitorAlert
            {
                severity = Config.unresolvedRelicsSeverity,
                icon = Config.unresolvedRelicsIcon,
                text = GetText( Config.unresolvedRelicsAlert.key, relic.BuildingModel.displayName ),
                description = Config.unresolvedRelicsDescription.Text,
                showTime = GetShowTime(),
                clickCallback = OnAlertClicked,
            };
        }

        /// <summary>
        /// A relic counts only when it has workers and either its investigation has not started or
        /// every worker is idle. A relic with no workers never counts, so it is dequeued and its
        /// alert removed.
        /// </summary>
        protected override bool ShouldBeConsidered( Relic relic )
        {
            if ( relic.CountWorkers() == 0 )
                return false;

            if ( !relic.IsInvestigationStarted() )
                return true;

            if ( AllWorkersIdling( relic ) )
                return true;

            return false;
        }

        bool AllWorkersIdling( Relic relic ) => relic
           .AllWorkersIdling();
    }
}
