/*
 * Raises one starvation alert per race while any villager of that race is past its hunger
 * tolerance. On each slow update every race is checked for hiding, then showing. The dictionary of
 * shown alerts ties each alert back to its race for clicks and descriptions. The description is
 * computed on demand, so the count of endangered villagers stays current while the alert is
 * visible.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using UnityEngine;

namespace Rendania.Services.Monitors
{
    public class StarvationMonitor : GameMonitor
    {
        /// <summary>
        /// Maps each race to its shown alert. A key exists exactly while that race's alert is
        /// displayed.
        /// </summary>
        private readonly Dictionary<RaceModel, MonitorAlert> current = new();

        protected override void OnInit() { }

        protected override bool IsEnabled() => Serviceable.ClientPrefsService.AlertsStarvation.Value;

        protected override void OnSlowUpdate()
        {
            foreach ( var race in Serviceable.RacesService.Races )
                UpdateRace( race );
        }

        void UpdateRace( RaceModel race )
        {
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

            // Unlike the resolve monitor, there is one condition here with no hysteresis: the
            // alert goes as soon as no villager is over the limit, or the race has none left.
            return !AnyVillagerAboutToDie( race )
                   || Serviceable.VillagersService.GetRaceAmount( race.Name ) == 0;
        }

        bool ShouldShow( RaceModel race )
        {
            if ( !IsEnabled() )
                return false;

            return AnyVillagerAboutToDie( race )
                   && Serviceable.VillagersService.GetRaceAmount( race.Name ) > 0;
        }

        bool AnyVillagerAboutToDie( RaceModel race ) => CountVillagersAboutToDie( race ) > 0;

        /// <summary>
        /// Counts villagers of this race whose hunger stacks plus the global hunger multiplier
        /// exceed the race tolerance. With 2 stacks, a multiplier of 1 and a tolerance of 2, 3 &gt;
        /// 2 counts that villager. With 1 stack it does not. This method is static, so it reads the
        /// services through Serviceable rather than instance state.
        /// </summary>
        static int CountVillagersAboutToDie( RaceModel race ) =>
            Serviceable.VillagersService.Villagers.Values.Count(
                v => v.raceModel == race
                     && ( v.effectsManager.GetStacksOf( race.hungerEffect )
                          + Serviceable.EffectsService.GetHungerMultiplier() ) > race.hungerTolerance );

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
                severity = Config.starvationSeverity,
                icon = race.lowResolveNewsIcon,
                text = GetText( Config.starvationAlert.key, race.pluralName.Text ),
                dynamicDescriptionCallback = GetDynamicDescriptionFor,
                showTime = GetShowTime(),
                clickCallback = OnAlertClicked,
            };
        }

        string GetDynamicDescriptionFor( MonitorAlert alert )
        {
            // FirstOrDefault yields a default pair with a null key when the alert is no longer
            // tracked, which the null check turns into a null description instead of an exception.
            var race = current
               .FirstOrDefault( c => c.Value == alert )
               .Key;

            if ( race == null )
                return null;

            return GetText( Config.starvationDescription.key, CountVillagersAboutToDie( race ),
                            race.pluralName );
        }

        void OnAlertClicked( MonitorAlert alert )
        {
            var race = current
               .First( a => a.Value == alert )
               .Key;

            Serviceable.GameBlackboardService.PopulationPanelRequested.OnNext( race );
        }

        bool IsShowing( RaceModel race ) => current.ContainsKey( race );
    }
}
