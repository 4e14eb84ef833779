/*
 * Serializable record for one entry in the profiles manifest. It holds identity, pick and creation
 * times, and the ironman run state.
 */
using System;

namespace Rendania.Services {
    [Serializable]
    public class ProfileData {
        public string id;
        public string name;
        /// <summary>
        /// At startup ProfilesService makes current the profile with the largest value here.
        /// </summary>
        public long lastPickTime;
        public long creationTime;
        public bool ironmanEverWon;
        public bool isIronmanUnlocked;

        public bool isIronman;
        public bool isIronmanActive;
        public bool ironmanResult;
        public long ironmanEndTime;
        public int ironmanWorldSeed;
        public int ironmanGamesWon;
        public int ironmanValidLosses;
    }
    
}
