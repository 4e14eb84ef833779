/*
 * Each update, tracks which revealed races are leaving while they still have villagers. It starts
 * a looped leaving sound when the first race begins leaving and plays a stop sound as each tracked
 * race stops.
 */
using Rendania.Model;
using System.Collections.Generic;

namespace Rendania.Controller.Villagers
{
    public class VillagersLeavingSoundController : GameMB
    {
        /// <summary>
        /// Races currently counted as leaving; the loop's stop condition reads its count.
        /// </summary>
        private List<RaceModel> leavingRaces = new();

        void Start()
        {
            SetUpUpdate(SelfUpdate, true);
        }

        void SelfUpdate()
        {
            CheckForLeavingSound();
            CheckForLeavingStoppedSound();
        }

        void CheckForLeavingStoppedSound()
        {
            foreach (var race in RacesService.ReaveledRaces)
            {
                if (!IsTracking(race))
                    continue;
                if (IsLeaving(race))
                    continue;
                leavingRaces.Remove(race);
                // Plays once for each race that stops leaving, while the loop keeps going until no
                // tracked race remains.
                PlayLeavingStopped();
            }
        }

        void CheckForLeavingSound()
        {
            foreach (var race in RacesService.ReaveledRaces)
            {
                if (IsTracking(race))
                    continue;
                if (!IsLeaving(race))
                    continue;
                leavingRaces.Add(race);
                // The loop starts only when the count goes from 0 to 1, so more leaving races do
                // not start extra loops.
                if (leavingRaces.Count == 1)
                    PlayLeavingLoop();
            }
        }

        bool IsTracking(RaceModel race) => leavingRaces.Contains(race);
        /// <summary>
        /// A race with no villagers left does not count as leaving, even if the resolve service
        /// says it is.
        /// </summary>
        bool IsLeaving(RaceModel race) => ResolveService.IsRaceLeaving(race.Name) && VillagersService.GetRaceAmount(race.Name) > 0;

        void PlayLeavingStopped() => MB.SoundsManager.PlaySoundEffect(MB.Sounds.LeavingStopped);
        void PlayLeavingLoop() => MB.SoundsManager.PlayLoopedSoundEffect(MB.Sounds.LeavingLoop, ShouldStopSound);
        bool ShouldStopSound() => Destroyed || leavingRaces.Count == 0;
    }
}
