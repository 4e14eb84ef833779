/*
 * Repairs a loaded MetaState in place and returns it. Fix first waits for demo-return resolution
 * when that applies, and backs up the untouched state when its version differs from the
 * application's. It then runs a fixed chain of repairs inside one try block and ends by writing a
 * last-successful backup. The order matters: levels are clamped and goals and upgrades pruned
 * before rewards are rebuilt from them, and perks are restored from those rewards. Tutorial
 * rewards read persistentPhase before FixTutorial adjusts it. An exception stops the remaining
 * steps, skips the successful backup and still returns the partly fixed state.
 */
using System;
using System.IO;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.Goals;
using Rendania.Model.State;
using Rendania.Tutorial.Model;
using UnityEngine;

namespace Rendania.Services.Meta
{
    /// <summary>
    /// Service which takes current version of the meta state and checks its validity.
    /// This way we can handle some cases of invalid meta state.
    /// Checks if all unlocked buildings and other objects are still in the game.
    /// Check for invalid data like levels above the cap.
    /// Also checks the game version and during an update makes a backup of the save file.
    /// </summary>
    public class MetaStateFixer : Serviceable
    {
        /// <summary>
        /// The LastUpdate file is written only when the version differs; the LastSuccessful file is
        /// written after every fix chain that completes.
        /// </summary>
        public const string metaBackupFileName = "MetaSave_LastUpdate.save";
        public const string metaBackupSuccessfulFileName = "MetaSave_LastSuccessful.save";

        /// <summary>
        /// Mutated in place by every step; Fix returns this same object.
        /// </summary>
        private readonly MetaState state;
        /// <summary>
        /// Every level, building and trader lookup below goes through this, so ironman saves are
        /// checked against the ironman config.
        /// </summary>
        public MetaConfig MetaConfig => state.isIronman ? Settings.ironmanMetaConfig : Settings.metaConfig;

        public MetaStateFixer(MetaState state)
        {
            this.state = state;
        }

        public async UniTask<MetaState> Fix()
        {
            // Can suspend Fix indefinitely, until another part of the game completes the task
            // published by CheckForDemoReturn.
            await CheckForDemoReturn();

            // Outside the try block, so a failure while writing the backup propagates to the
            // caller instead of being logged.
            EnsureCopy();

            try
            {
                // general
                FixLevels();
                // Runs after FixLevels and before the reward rebuild; the order of the steps below
                // is what GetAllUnlockedRewards depends on.
                FixMetaResources();

                //goals
                FixMetaGoals();

                // capital upgrades
                FixCapitalUpgrades();

                // capital rewards
                FixGameConditions();

                // podsumowanie meta content
                FixMetaContent();

                // meta rewards
                FixMetaPerks();

                // tutorial
                FixUnifinishedDemoTutorial();
                FixPreWorldTutorialState();
                FixTutorialTopics();

                // gamesHistory
                FixGamesHistory();

                // Runs last among the repairs, so earlier steps see the tutorial phases as they
                // were before they were normalized and raised.
                FixTutorial();

                // Reached only if no earlier step threw.
                EnsureSuccessfulCopy();
            }
            catch (Exception e)
            {
                // Steps after the failing one are skipped, but the partly fixed state is still
                // returned.
                Log.Error("Failed to fix meta state! Save can become unstable! Backup completed.");
                Log.Exception(e);
            }

            return state;
        }

        private void FixGameConditions()
        {
            FixMetaRewards();
        }

        private void FixLevels()
        {
            // Clamps the level to the highest allowed index. In a demo with maxDemoLevel 5, level
            // 8 becomes 5; in the full game with 20 configured levels, the cap is 19.
            state.level.level = Mathf.Min(state.level.level, GetMaxLevel());
            // The target is always reset from the config. An exp of 1200 against a ceiling of 1000
            // is clamped to 1000, which makes ShouldGrantLevel treat that level as completed.
            state.level.targetExp = MetaConfig.levels[state.level.level].expCeiling;
            state.level.exp = Mathf.Min(state.level.exp, state.level.targetExp);
        }

        private int GetMaxLevel()
        {
            return Build.isDemo
                ? MetaConfig.maxDemoLevel
                : MetaConfig.levels.Length - 1;
        }

        private void FixMetaResources()
        {
            // Rebuilding the dictionaries drops entries for currencies that Settings no longer
            // knows.
            state.economy.metaCurrencies = state.economy.metaCurrencies
                .Where(pair => Settings.ContainsMetaCurrency(pair.Key))
                .ToDictionary(p => p.Key, p => p.Value);

            state.economy.currentCycleMetaCurrencies = state.economy.currentCycleMetaCurrencies
                .Where(pair => Settings.ContainsMetaCurrency(pair.Key))
                .ToDictionary(p => p.Key, p => p.Value);

            state.savesSupport.currentRunRewards = state.savesSupport.currentRunRewards
                .Where(currency => Settings.ContainsMetaCurrency(currency.name))
                .ToList();
        }

        private void FixCapitalUpgrades()
        {
            // Refunds are booked before the prune below; both read the same list, and ToList gives
            // ForEach a materialized copy.
            state.capitalState.unlockedUpgrades
                .Where(cu => !Settings.ContainsCapitalUpgrade(cu))
                .ToList()
                .ForEach(RefundUpgrade);

            // Replaces the collection with a new one that keeps only upgrades still present in
            // Settings.
            state.capitalState.unlockedUpgrades = new(
                state.capitalState.unlockedUpgrades
                    .Where(upgradeName => Settings.ContainsCapitalUpgrade(upgradeName)));

            // Just in case
            state.capitalState.currentCycleUnlockedUpgrades = new(
                state.capitalState.currentCycleUnlockedUpgrades
                    .Where(upgradeName => Settings.ContainsCapitalUpgrade(upgradeName)));
        }

        private void FixMetaRewards()
        {
            // This will fix all rewards and grant any lost perks
            state.rewards.activeRewards = GetAllUnlockedRewards();

            state.rewards.rewardsToGrant = state.rewards.rewardsToGrant
                .Where(Settings.ContainsMetaReward)
                .ToList();
        }

        /// <summary>
        /// Collects reward names from unlocked capital upgrades, rewarded goals, reached levels and
        /// finished tutorials. Duplicates are kept. Upgrades and goals have already been pruned to
        /// names Settings knows. Levels add every reward; the other sources add only perks.
        /// </summary>
        private System.Collections.Generic.List<string> GetAllUnlockedRewards()
        {
            // (levels, capital upgrades, goals, tutorial)

            var rewardList = new System.Collections.Generic.List<string>();

            // capital upgrades
            foreach (var upgradeName in state.capitalState.unlockedUpgrades)
            {
                var upgrade = Settings.GetCapitalUpgrade(upgradeName);

                foreach (var reward in upgrade.rewards)
                {
                    if (reward.IsPerk)
                        rewardList.Add(reward.Name);
                }
            }

            // general goals
            foreach (var goal in state.goals.goals)
            {
                // A goal's rewards count only once it has been rewarded, not merely completed.
                if (!goal.rewarded)
                    continue;

                var m = Settings.GetGoal(goal.model);

                foreach (var reward in m.rewards)
                {
                    if (reward.IsPerk)
                        rewardList.Add(reward.Name);
                }
            }

            // levels
            for (var i = 0; i < MetaConfig.levels.Length; i++)
            {
                // With level 3 and exp below target, levels 0 to 2 are granted; with exp equal to
                // target, level 3 is granted as well.
                if (ShouldGrantLevel(state.level, i))
                {
                    foreach (var reward in MetaConfig.levels[i].rewards)
                    {
                        rewardList.Add(reward.Name);
                    }
                }
            }
            // tutorial
            CheckTutorialRewards(rewardList, TutorialPhase.Tut1End);
            CheckTutorialRewards(rewardList, TutorialPhase.Tut2End);
            CheckTutorialRewards(rewardList, TutorialPhase.Tut3End);
            CheckTutorialRewards(rewardList, TutorialPhase.Tut4End);

            return rewardList;
        }

        private void CheckTutorialRewards(System.Collections.Generic.List<string> list, TutorialPhase phase)
        {
            // Relies on the declaration order of TutorialPhase, so reaching a later phase also
            // grants the rewards of this one.
            if (state.tutorial.persistentPhase >= phase)
            {
                foreach (var reward in Settings.tutorialsConfig.GetConfigFor(phase).rewards)
                {
                    if (reward.IsPerk)
                        list.Add(reward.Name);
                }
            }
        }

        /// <summary>
        /// The parameter shadows the state field, so state here is only the LevelState passed in.
        /// </summary>
        private bool ShouldGrantLevel(LevelState state, int level) =>
            state.level > level ||
            (state.level == level && state.exp == state.targetExp);

        private void FixMetaContent()
        {
            // Content is rebuilt from scratch from the config, so any saved content is discarded.
            state.content = new();

            FixBuildings();
            FixTraders();
        }

        private void FixBuildings()
        {
            state.content.buildings = MetaConfig.initialBuildings
                .Select(b => b.Name)
                .ToList();

            // Essential buildings come from all of Settings.Buildings, not from the mode-specific
            // MetaConfig.
            state.content.essentialBuildings = Settings.Buildings
                .Where(b => b.initiallyEssential)
                .Select(b => b.Name)
                .ToList();
        }

        private void FixTraders()
        {
            state.content.traders = MetaConfig.initialTraders
                .Select(t => t.Name)
                .ToList();
        }

        private void FixMetaPerks()
        {
            state.perks = new MetaPerksState();

            foreach (var rewardName in state.rewards.activeRewards)
                Settings.GetMetaReward(rewardName).Restore();
        }

        private void FixMetaGoals()
        {
            state.goals.goals = state.goals.goals
                .Where(ShouldPersistGoal)
                .ToList();

            // Refreshes the legacy flag from the config for every goal that is kept.
            foreach (var gs in state.goals.goals)
                gs.isLegacy = Settings.GetGoal(gs.model).isLegacy;
        }

        private bool ShouldPersistGoal(GoalState gs)
        {
            if (!Settings.ContainsGoal(gs.model))
                return false;

            var m = Settings.GetGoal(gs.model);

            // Cycle goals are never kept in meta state.
            if (m.isCycleGoal)
                return false;

            // Legacy goals are kept only if they were completed.
            if (m.isLegacy && !gs.completed)
                return false;

            return true;
        }

        /// <summary>
        /// Adds refund amounts per currency. Two removed upgrades that each refund 50 of the same
        /// currency leave 100 in upgradesRefunds.
        /// </summary>
        private void RefundUpgrade(string upgradeName)
        {
            var refund = GetRefundFor(upgradeName);

            // Null when neither a recorded price nor a config refund exists; the upgrade is still
            // removed afterwards.
            if (refund == null)
            {
                Log.Error($"Can't find refund data for capital upgrade {upgradeName} - player progress will be lost without refund!");
                return;
            }

            foreach (var meta in refund)
            {
                if (!state.capitalState.upgradesRefunds.ContainsKey(meta.name))
                    state.capitalState.upgradesRefunds.Add(meta.name, 0);

                state.capitalState.upgradesRefunds[meta.name] += meta.amount;
            }
        }

        /// <summary>
        /// We can either search for it in unlockedUpgradesPrices dictionary
        /// or find it in config (for cases like unlocked upgrade got deleted). So we take its data from the config.
        /// </summary>
        private MetaCurrency[] GetRefundFor(string upgradeName)
        {
            // Prefers the price recorded when the upgrade was bought; otherwise it converts the
            // config refund, and ?. yields null when the config has no entry.
            return state.capitalState.unlockedUpgradesPrices.ContainsKey(upgradeName)
                ? state.capitalState.unlockedUpgradesPrices[upgradeName]
                : Settings.savesSupportConfig.GetRefundFor(upgradeName)?.refund.Select(c => c.ToCurrency()).ToArray();
        }

        private void FixUnifinishedDemoTutorial()
        {
            // This will make sure if the player returned as unfinishedDemo won't get stuck somewhere
            if (Build.isDemo || state.account.fullVersion)
                return;

            if (state.tutorial.phase >= TutorialPhase.Tut2Start)
                return;

            // A phase before Tut2Start resets the whole tutorial state to a fresh one.
            state.tutorial = new();
        }

        private void FixPreWorldTutorialState()
        {
            if (IsDebugMode && Build.skipTutorial)
                return;

            // A save still at Tut2End after at least two finished games is moved on to WorldEnd.
            if (state.tutorial.phase == TutorialPhase.Tut2End && state.stats.gamesFinished >= 2)
                state.tutorial.phase = TutorialPhase.WorldEnd;
        }

        private void FixTutorialTopics()
        {
            // Drops wiki topics that Settings no longer contains from all three lists.
            state.tutorial.activeInfo = state.tutorial.activeInfo.Where(Settings.ContainsWikiTopic).ToList();
            state.tutorial.activeWorldInfo = state.tutorial.activeWorldInfo.Where(Settings.ContainsWikiTopic).ToList();
            state.tutorial.completedInfo = state.tutorial.completedInfo.Where(Settings.ContainsWikiTopic).ToList();
        }

        private void FixGamesHistory()
        {
            foreach (var record in state.gamesHistory.records)
                FixGameRecord(record);
        }

        private void FixGameRecord(GameHistoryState record)
        {
            // The races dictionary is rebuilt, while the three lists below are pruned in place.
            record.races = record.races
                .Where(r => Settings.ContainsRace(r.Key))
                .ToDictionary(pair => pair.Key, pair => pair.Value);

            record.cornerstones.RemoveAll(e => !Settings.ContainsEffect(e));
            record.buildings.RemoveAll(b => !Settings.ContainsBuilding(b));
            record.modifiers.RemoveAll(m => !Settings.ContainsEffect(m));
        }

        private async UniTask CheckForDemoReturn()
        {
            // Waits only when a full-version account runs a demo build.
            if (!state.account.fullVersion || !Build.isDemo)
                return;

            // Publishes a new completion source and waits on it; Fix does not continue until
            // something else completes it.
            SavesSupportService.MetaResolveTask.Value = new UniTaskCompletionSource();
            await SavesSupportService.MetaResolveTask.Value.Task;
        }

        private void FixTutorial()
        {
            // Snaps phases first, so the comparisons below see stable values.
            FixMidSessionTutorials();

            if (IsDebugMode && Build.skipTutorial && state.tutorial.phase < TutorialPhase.Tut3Start)
                state.tutorial.phase = TutorialPhase.WorldEnd;

            // Keeps persistentPhase from ever being below phase.
            if (state.tutorial.persistentPhase < state.tutorial.phase)
                state.tutorial.persistentPhase = state.tutorial.phase;

            // Any persistent phase past Tut1Start marks the first tutorial finished; the Contains
            // check prevents duplicate names.
            if (state.tutorial.persistentPhase > TutorialPhase.Tut1Start &&
                !state.tutorial.finishedTutorials.Contains(Settings.tutorialsConfig.tut1Config.Name))
                state.tutorial.finishedTutorials.Add(Settings.tutorialsConfig.tut1Config.Name);

            if (state.tutorial.persistentPhase > TutorialPhase.Tut2Start &&
                !state.tutorial.finishedTutorials.Contains(Settings.tutorialsConfig.tut2Config.Name))
                state.tutorial.finishedTutorials.Add(Settings.tutorialsConfig.tut2Config.Name);
        }

        /// <summary>
        /// Moves a phase lying strictly between two start markers to a fixed phase: between None
        /// and Tut1Start to None, the Tut1 range to Tut1End, the Tut2 range to Tut2End, the Tut3
        /// range to WorldEnd and the Tut4 range to Tut3End. Values equal to a marker are left as
        /// they are.
        /// </summary>
        private void FixMidSessionTutorials()
        {
            if (state.tutorial.phase > TutorialPhase.None &&
                state.tutorial.phase < TutorialPhase.Tut1Start)
            {
                state.tutorial.phase = TutorialPhase.None;
            }

            if (state.tutorial.phase > TutorialPhase.Tut1Start &&
                state.tutorial.phase < TutorialPhase.Tut2Start)
            {
                state.tutorial.phase = TutorialPhase.Tut1End;
            }

            if (state.tutorial.phase > TutorialPhase.Tut2Start &&
                state.tutorial.phase < TutorialPhase.Tut3Start)
            {
                state.tutorial.phase = TutorialPhase.Tut2End;
            }

            if (state.tutorial.phase > TutorialPhase.Tut3Start &&
                state.tutorial.phase < TutorialPhase.Tut4Start)
            {
                state.tutorial.phase = TutorialPhase.WorldEnd;
            }

            if (state.tutorial.phase > TutorialPhase.Tut4Start &&
                state.tutorial.phase < TutorialPhase.Tut5Start)
            {
                state.tutorial.phase = TutorialPhase.Tut3End;
            }

            // Applies the same mapping to persistentPhase.
            if (state.tutorial.persistentPhase > TutorialPhase.None &&
                state.tutorial.persistentPhase < TutorialPhase.Tut1Start)
            {
                state.tutorial.persistentPhase = TutorialPhase.None;
            }

            if (state.tutorial.persistentPhase > TutorialPhase.Tut1Start &&
                state.tutorial.persistentPhase < TutorialPhase.Tut2Start)
            {
                state.tutorial.persistentPhase = TutorialPhase.Tut1End;
            }

            if (state.tutorial.persistentPhase > TutorialPhase.Tut2Start &&
                state.tutorial.persistentPhase < TutorialPhase.Tut3Start)
            {
                state.tutorial.persistentPhase = TutorialPhase.Tut2End;
            }

            if (state.tutorial.persistentPhase > TutorialPhase.Tut3Start &&
                state.tutorial.persistentPhase < TutorialPhase.Tut4Start)
            {
                state.tutorial.persistentPhase = TutorialPhase.WorldEnd;
            }

            if (state.tutorial.persistentPhase > TutorialPhase.Tut4Start &&
                state.tutorial.persistentPhase < TutorialPhase.Tut5Start)
            {
                state.tutorial.persistentPhase = TutorialPhase.Tut3End;
            }
        }

        private void EnsureCopy()
        {
            if (!IsInvalidVersion())
                return;

            Log.Info($"[GS] Old version detected, {state.version} vs {Application.version}! Creating backup...");
            CreateCopy();
            Log.Info($"[GS] Backup ready at {GetBackupPath()}");
        }

        private void EnsureSuccessfulCopy()
        {
            Log.Info("[GS] Meta state loaded! Creating successful backup...");
            JsonIO.SaveToFile(state, GetSuccessfulBackupPath());
            Log.Info($"[GS] Backup ready at {GetSuccessfulBackupPath()}");
        }

        private void CreateCopy()
        {
            JsonIO.SaveToFile(state, GetBackupPath());
        }

        private string GetBackupPath()
        {
            return Path.Combine(ProfilesService.GetFolderPath(), metaBackupFileName);
        }

        private string GetSuccessfulBackupPath()
        {
            return Path.Combine(ProfilesService.GetFolderPath(), metaBackupSuccessfulFileName);
        }

        private bool IsInvalidVersion()
        {
            // Any difference, whether the version is older or newer, counts as invalid and
            // triggers the backup.
            return state.version != Application.version;
        }
    }
}
