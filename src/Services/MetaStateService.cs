/*
 * Loads, repairs, initialises and saves the per-profile meta state, and exposes its sections as
 * properties. OnLoading reads the save from the profile folder or creates a fresh state, runs
 * MetaStateFixer on it, then fills in the starting level and embark bonuses, counts the session,
 * stamps the app version, writes a file if none exists and applies debug unlocks. The private
 * state field backs every section property, and other services read meta data through them. Embark
 * bonuses are generated from a stored seed and the world's cycle effects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.State;
using Rendania.Services.Meta;
using Rendania.Tools.Runtime;
using Rendania.Tutorial.Model;
using Rendania.WorldMap;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Services
{
    public class MetaStateService : MetaService, IMetaStateService
    {
        public const string MetaSaveFileName = "MetaSave.save";


        public MetaState State => state;

        /// <summary>
        /// Each section property dereferences state, so reading one before OnLoading assigns it
        /// throws NullReferenceException.
        /// </summary>
        public AccountState Account => state.account;
        public ContentState Content => state.content;
        public LevelState Level => state.level;
        public MetaPerksState Perks => state.perks;
        public MetaStats Stats => state.stats;
        public MarketingState Marketing => state.marketing;
        public MetaAnalyticsState Analytics => state.analytics;
        public MetaGameplayState Gameplay => state.gameplay;
        public EmbarkBonusesState EmbarkBonuses => state.embarkBonuses;
        public MetaConditionsState GameConditions => state.gameConditions;
        public CapitalState Capital => state.capitalState;
        public MetaEconomyState Economy => state.economy;
        public MetaRewardsState Rewards => state.rewards;
        public TutorialState Tutorial => state.tutorial;
        public MetaGoalsState Goals => state.goals;
        public SavesSupportState SavesSupport => state.savesSupport;
        public GamesHistoryState GamesHistory => state.gamesHistory;
        public NarrationState Narration => state.narration;
        public IronmanState Ironman => state.ironman;

        private MetaState state;


        protected override async UniTask OnLoading()
        {
            var state = await PrepareState();
            // The field must be assigned before FixState, which builds the fixer from the field
            // rather than from the local.
            this.state = state;

            await FixState();

            CheckForInitialLevel();
            CheckForInitialEmbarkBonuses();
            SessionStarted(); // WARN: must be after fixer

            SaveVersion(); // WARN: must be after fixer
            EnsureSave();
            CheckForDebugUnlock();
        }


        private async UniTask<MetaState> PrepareState()
        {
            // load local save
            if (!IsSaveStored())
                return CreateNewState();

            return await LoadState();
        }

        private async UniTask<MetaState> LoadState()
        {
            // If the read yields null, a fresh state is created instead.
            return await Serviceable.SavesIOService.Get<MetaState>(GetSavePath(), Texts.SaveFiles.MetaSaveNameKey)
                   ?? CreateNewState();
        }

        private UniTask<MetaState> FixState()
        {
            return new MetaStateFixer(state).Fix();
        }

        private MetaState CreateNewState()
        {
            // A new state starts at level 0, which CheckForInitialLevel later raises to 1; demo
            // builds start without the full version flag.
            MetaState state = new()
            {
                version = Application.version,
                savesSupport =
                {
                    worldSupportCode = Serviceable.Settings.savesSupportConfig.currentWorldCode,
                    gameSupportCode = Serviceable.Settings.savesSupportConfig.currentGameCode,
                    highestSealTransitionCompleted = true,
                },
                account = { fullVersion = !Serviceable.Build.isDemo, creationTimestamp = Serviceable.TimeService.Time },
                level = CreateLevelState(),
                economy = { metaCurrencies = GetInitialMetaCurrency() },
            };

            // Ironman settings are applied only to freshly created states, never to loaded ones.
            if (IsIronmanMode())
                SetAsIronman(state);

            return state;
        }

        private bool IsIronmanMode()
        {
            if (Serviceable.IsDebugMode && Serviceable.Build.forceIronman)
                return true;

            return Serviceable.ProfilesService.Current.isIronman;
        }

        private void SetAsIronman(MetaState state)
        {
            state.isIronman = true;
            state.tutorial.introCompleted = true;
            state.tutorial.phase = TutorialPhase.Tut4End;
            state.tutorial.persistentPhase = TutorialPhase.Tut4End;
            // The level index comes from Settings.ironmanMetaConfig while expCeiling is looked up
            // in IronmanService.MetaConfig, so that config needs at least as many levels.
            state.level.level = Serviceable.Settings.ironmanMetaConfig.levels.Length - 1;
            state.level.targetExp = Serviceable.IronmanService.MetaConfig.levels[state.level.level].expCeiling;
            state.level.exp = state.level.targetExp;
            // Last() throws on an empty sequence, so at least one seal and one difficulty must be
            // configured.
            state.stats.highestWonSeal = Serviceable.Settings.worldSeals.Last().Name;
            state.stats.highestWonDifficulty = Serviceable.Settings.difficulties.Last().index;
        }

        private Dictionary<string, int> GetInitialMetaCurrency()
        {
            // Outside debug mode, or with no debug list, economy starts with an empty dictionary;
            // duplicate debug names would make ToDictionary throw.
            if (!Serviceable.IsDebugMode || Serviceable.Build.debugMetaCurrency == null || Serviceable.Build.debugMetaCurrency.Length == 0)
                return new Dictionary<string, int>();

            return Serviceable.Build.debugMetaCurrency.ToDictionary(mc => mc.Name, mc => mc.amount);
        }

        private LevelState CreateLevelState() => new() { level = 0 };

        private void CheckForInitialLevel()
        {
            // Level 0 marks an uninitialised state; it becomes level 1 with the ceiling of
            // levels[1], so the config needs at least two levels.
            if (Level.level > 0)
                return;

            Level.level = 1;
            Level.targetExp = Serviceable.IronmanService.MetaConfig.levels[1].expCeiling;
        }

        private void CheckForInitialEmbarkBonuses()
        {
            // Embark bonuses are generated only when they are still null; otherwise the
            // stored bonuses are kept.
            if (state.embarkBonuses != null)
                return;

            state.embarkBonuses = CreateEmbarkBonuses();
        }

        #region Stats

        private void SessionStarted()
        {
            state.stats.session++;
        }

        #endregion

        #region GameConditions

        public void RebuildEmbarkBonuses() => state.embarkBonuses = CreateEmbarkBonuses();

        public void RandomizeGameConditions()
        {
            // The new seed is stored in state, so later calls to RebuildEmbarkBonuses regenerate
            // from it.
            state.embarkBonusesSeed = RNG.Int();
            RebuildEmbarkBonuses();
        }

        private EmbarkBonusesState CreateEmbarkBonuses()
        {
            return new EmbarkBonusesGenerator(state.embarkBonusesSeed).Generate(GetCycleEffects());
        }

        private CycleEffectsState GetCycleEffects()
        {
            // Before the world state has loaded, bonuses are generated from an empty
            // CycleEffectsState.
            if (!Serviceable.WorldStateService.Loaded)
                return new CycleEffectsState();

            return Serviceable.WorldStateService.CycleEffects;
        }

        #endregion

        #region Save

        private bool IsSaveStored() => File.Exists(GetSavePath());

        private void EnsureSave()
        {
            // An existing file is left untouched, so on a loaded profile the fixes, session count
            // and version stamp reach disk only on a later SaveState.
            if (IsSaveStored())
                return;

            SaveState();
        }

        private void SaveVersion()
        {
            state.version = Application.version;
        }

        public void SaveState()
        {
            // With assertions disabled no null check is made before writing.
            if (DebugModes.Assertions)
                Assert.IsNotNull(state, "Can't save! Game is not running!");

            JsonIO.SaveToFile(state, GetSavePath());

            Log.Info("[GS] Meta save completed!");
        }

        private string GetSavePath()
        {
            // The path is built from the current profile folder, so each profile has its own meta
            // save.
            return Path.Combine(Serviceable.ProfilesService.GetFolderPath(), MetaSaveFileName);
        }

        #endregion

        #region Rewards

        private void CheckForDebugUnlock()
        {
            if (Serviceable.IsDebugMode && Serviceable.Build.unlockAll)
                MetaRuntimeTools.UnlockEverything();
        }

        #endregion

        #region Destroy

        public void ResetProgress()
        {
            // Forget discards the task, so this returns before the profile is cleared and no
            // failure reaches the caller.
            Serviceable.ProfilesService.ClearProfile(Serviceable.ProfilesService.Current).Forget();
        }

        #endregion

        /// <summary>
        /// Two or more finished games count as having completed the tutorial games.
        /// </summary>
        public bool HaveFinishedTutorialGames() => State.stats.gamesFinished >= 2;
    }
}
