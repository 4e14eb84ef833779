/*
 * Maps each season to its music and ambient sounds, and a villager count to one of three villager
 * ambient sounds, all set on one asset.
 */
using System;
using Rendania.Model.Sound;
using UnityEngine;

namespace Rendania.Model.Configs
{
    [CreateAssetMenu(menuName = "Rendania/Configs/Music")]
    public class MusicConfig : SO
    {
        [Header("MUSIC")]
        [SerializeField] SoundRef drizzleMusic;
        [SerializeField] SoundRef clearanceMusic;
        [SerializeField] SoundRef stormMusic;

        [Header("AMBIENT")]
        [SerializeField] SoundRef drizzleAmbient;
        [SerializeField] SoundRef clearanceAmbient;
        [SerializeField] SoundRef stormAmbient;

        [Header("VILLAGERS AMBIENT")]
        [SerializeField, AllowedNull] private SoundRef lowAmountVillagersAmbientSound;
        [SerializeField] private int amountForMediumVillagersAmbient = 10;
        [SerializeField, AllowedNull] private SoundRef mediumAmountVillagersAmbientSound;
        [SerializeField] private int amountForHighVillagersAmbient = 20;
        [SerializeField, AllowedNull] private SoundRef highAmountVillagersAmbientSound;

        /// <summary>
        /// Returns the music reference stored for one of the three handled seasons.
        /// </summary>
        public SoundRef GetMusicFor(Season season)
        {
            switch (season)
            {
                case Season.Drizzle: return drizzleMusic;
                case Season.Clearance: return clearanceMusic;
                case Season.Storm: return stormMusic;

                // Any Season value other than the three handled ones throws
                // NotImplementedException with that value's name, so a new season needs a case
                // here and in GetAmbientFor.
                default:
                    throw new NotImplementedException(season.ToString());
            }
        }

        public SoundRef GetAmbientFor(Season season)
        {
            switch (season)
            {
                case Season.Drizzle: return drizzleAmbient;
                case Season.Clearance: return clearanceAmbient;
                case Season.Storm: return stormAmbient;

                default:
                    throw new NotImplementedException(season.ToString());
            }
        }

        /// <summary>
        /// Picks a sound by comparing the count against two inspector thresholds, with the higher
        /// threshold checked first.
        /// </summary>
        public SoundRef GetVillagersAmbientFor(int villagersAmount)
        {
            // With the defaults of 20 and 10, a count of 25 returns the high sound, 15 or exactly
            // 10 returns the medium sound, and 5 returns the low sound. If the medium threshold is
            // set above the high threshold, the high check always wins first.
            if (villagersAmount >= amountForHighVillagersAmbient)
            {
                return highAmountVillagersAmbientSound;
            }

            if (villagersAmount >= amountForMediumVillagersAmbient)
            {
                return mediumAmountVillagersAmbientSound;
            }

            return lowAmountVillagersAmbientSound;
        }

    }
}
