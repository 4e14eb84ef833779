/*
 * Raises one low-resolve alert per race and clears it again. On each slow update every race is
 * checked, first for hiding and then for showing, and the dictionary of shown alerts is the only
 * state. Clicking an alert opens the population panel for that race.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using UnityEngine;

namespace Rendania.Services.Monitors
{
    public class RacesResolveMonitor : GameMonitor
    {
        /// <summary>
        /// Maps each race to the alert now shown for it. A key is present exactly while that race's
        /// alert is on screen.
        /// </summary>
        private readonly Dictionary<RaceModel, MonitorAlert> current = new();

        protected override void OnInit() { }

        protected override bool IsEnabled() => Serviceable.ClientPrefsService.AlertsLowResolve.Value;

        protected override void OnSlowUpdate()
        {
            foreach ( var race in Serviceable.RacesService.Races )
                UpdateRace( race );
        }

        void UpdateRace( RaceModel race )
        {
            // Hiding runs before showing, so a race can lose its alert and get a fresh one in the
            // same update only if both tests pass, which the thresholds below normally prevent.
            CheckForHiding( race );
            CheckForShowing( race );
        }

        void CheckForHiding( RaceModel race )
        {
            if ( !IsShowing( race ) )
                return;

            if ( ShouldHide( race ) )
                HideAlert( race );
        }

        void CheckForShowing( RaceModel race )
        {
            if ( IsShowing( race ) )
                return;

            if ( ShouldShow( race ) )
                ShowAlert( race, CreateAlert( race ) );
        }

        bool ShouldHide( RaceModel race )
        {
            if ( !IsEnabled() )
                return true;

            // Two thresholds give hysteresis. With an alert level of 5 and a clear level of 10, a
            // resolve of 4 shows the alert and 7 keeps it. It goes only at 10 or more, or when the
            // race has no villagers left.
            return GetTargetResolveFor( race ) >= Config.lowResolveMinToResolve
                   || Serviceable.VillagersService.GetRaceAmount( race.Name ) == 0;
        }

        bool ShouldShow( RaceModel race )
        {
            if ( !IsEnabled() )
                return false;

            return GetTargetResolveFor( race ) <= Config.lowResolveMinToAlert
                   && Serviceable.VillagersService.GetRaceAmount( race.Name ) > 0;
        }

        void ShowAlert( RaceModel race, MonitorAlert alert )
        {
            current.Add( race, alert );
            AddAlert( alert );
        }

        void HideAlert( RaceModel race )
        {
            RemoveAlert( current[race] );
            current.Remove( race );
        }

        MonitorAlert CreateAlert( RaceModel race )
        {
            return new MonitorAlert
            {
                severity = Config.lowResolveSeverity,
                icon = race.lowResolveNewsIcon,
                text = GetText( Config.lowResolveAlert.key, race.pluralName.Text ),
                description = Config.lowResolveDescription.Text,
                showTime = GetShowTime(),
                clickCallback = OnAlertClicked,
            };
        }

        void OnAlertClicked( MonitorAlert alert )
        {
            // First throws if no entry holds this alert, so the click callback must only be
            // reachable while the alert is still in the dictionary.
            var race = current
               .First( a => a.Value == alert )
               .Key;

            Serviceable.GameBlackboardService.PopulationPanelRequested.OnNext( race );
        }

        float GetTargetResolveFor( RaceModel race ) => Serviceable.ResolveService.GetTargetResolveFor( race.Name );

        bool IsShowing( RaceModel race ) => current.ContainsKey( race );
    }
}
