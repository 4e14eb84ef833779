using System;
using System.IO;
using System.Linq;
using Rendania.WorldMap;
using UnityEngine;

namespace Rendania.Services.Meta
{
    /// <summary>
    /// Service which takes current version of the world state and checks its validity.
    /// This way we can handle some cases of invalid meta state.
    /// Also checks the game version and during an update makes a backup of the save file.
    /// </summary>
    public class WorldStateFixer : Serviceable
    {
        public const string worldBackupFileName = "WorldSave_Backup.save";

        private readonly WorldState state;

        public WorldStateFixer(WorldState state)
        {
            this.state = state;
        }

        public WorldState Fix()
        {
            // Backup is taken before fixing and outside the try, only when the saved version
            // differs from Application.version.
            EnsureCopy();

            try
            {
                FixCycle();
                CheckForSupportModifierReward();
            }
            catch (Exception e)
            {
                // Errors are logged and the partly fixed state is still returned.
                Log.Error("Failed to fix world state! Save can become unstable! Backup completed.");
                Log.Exception(e);
            }

            return state;
        }

        private void EnsureCopy()
        {
            if (!IsInvalidVersion())
                return;

            Log.Info($"[GS] Old version detected, {state.version} vs {Application.version}! Creating backup...");
            CreateCopy();
            Log.Info($"[GS] Backup ready at {GetBackupPath()}");
        }

        private void CreateCopy()
        {
            JsonIO.SaveToFile(state, GetBackupPath());
        }

        private string GetBackupPath()
        {
            return Path.Combine(ProfilesService.GetFolderPath(), worldBackupFileName);
        }

        private bool IsInvalidVersion()
        {
            return state.version != Application.version;
        }

        private void FixCycle()
        {
            FixCycleStats();
            FixCycleGoals();
        }

        private void FixCycleStats()
        {
            // A negative value means the cycle start was never recorded; it is filled from the
            // current meta stats.
            if (state.cycle.cycleStartHighestWonDifficulty < 0)
                state.cycle.cycleStartHighestWonDifficulty = MetaStateService.Stats.highestWonDifficulty;

            if (state.cycle.cycleStartHighestWonSeal.IsNone())
                state.cycle.cycleStartHighestWonSeal = MetaStateService.Stats.highestWonSeal;
        }

        private void FixCycleGoals()
        {
            state.cycle.activeCycleGoals = state.cycle.activeCycleGoals
                .Where(g => Settings.ContainsGoal(g.model))
                .ToList();
        }

        private void CheckForSupportModifierReward()
        {
            // Converts a pending meta flag into one collectable reward on the world cycle; the
            // flag is cleared either way so it cannot be granted twice.
            if (MetaStateService.SavesSupport.modifierRewardToGrant)
                state.cycle.modifierRewardsToCollect++;

            MetaStateService.SavesSupport.modifierRewardToGrant = false;

            // we don't do a save here because by the design after world gets fixed we go into world map and the saving
            // is triggered for this time 
        }
    }
}
