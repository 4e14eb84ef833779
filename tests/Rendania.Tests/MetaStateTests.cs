using System;
using System.Collections.Generic;
using System.IO;
using Cysharp.Threading.Tasks;
using Rendania.Controller;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Services;
using Rendania.Services.Meta;
using Rendania.Tutorial.Model;
using UnityEngine;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>The meta state as loaded and repaired against the Settings, and the meta currencies, on a data folder of their own.</summary>
    [Collection("Game")]
    public class MetaStateTests : IDisposable
    {
        /// <summary>
        /// The game's own data path is kept here and put back in Dispose.
        /// </summary>
        readonly string gameFolder = Application.persistentDataPath;
        readonly string dir = Directory.CreateTempSubdirectory("rendania-meta-").FullName;

        /// <summary>
        /// Each test gets an empty data folder, so loads and backups see only what that test
        /// writes.
        /// </summary>
        public MetaStateTests() => Application.persistentDataPath = dir;

        public void Dispose()
        {
            Application.persistentDataPath = gameFolder;
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// A stored state of the current version with a full account.
        /// </summary>
        static MetaState Stored() => new() { version = Application.version, account = { fullVersion = true } };

        static MetaState Fix(MetaState state)
        {
            var fix = new MetaStateFixer(state).Fix();
            // The engine is pumped until the repair task is no longer pending, with a bound of
            // 100.
            Assert.True(Engine.RunUntil(() => fix.Status != UniTaskStatus.Pending, 100));
            return fix.GetAwaiter().GetResult();
        }

        static MetaStateService Load()
        {
            var service = new MetaStateService();
            // Load is not awaited, so the engine is pumped until the service reports Loaded.
            service.Load().Forget();
            Assert.True(Engine.RunUntil(() => service.Loaded, 100));
            return service;
        }

        [Fact]
        public void ANewProfileStartsAtLevelOneWithTheSealTransitionDoneAndIsSavedAtOnce()
        {
            var service = Load();

            Assert.Equal((1, 0, 100), (service.Level.level, service.Level.exp, service.Level.targetExp));
            Assert.Equal(1, service.Stats.session);
            Assert.True(service.SavesSupport.highestSealTransitionCompleted);
            // Reading the file back shows the new state was written during the load.
            Assert.Equal(service.Level.targetExp, JsonIO.GetFromFile<MetaState>(Path.Combine(dir, MetaStateService.MetaSaveFileName)).level.targetExp);
        }

        [Fact]
        public void AnOlderSaveIsBackedUpAsLoadedThenItsLevelIsCappedAndTheSessionAndVersionAreStamped()
        {
            var stored = Stored();
            stored.version = "0.1";
            // Level 5 with 900 exp is over the cap, and is expected back as level 3 with 300 of
            // 300 exp.
            stored.level = new LevelState { level = 5, exp = 900, targetExp = 900 };
            stored.stats.session = 3;
            JsonIO.SaveToFile(stored, Path.Combine(dir, MetaStateService.MetaSaveFileName));

            var service = Load();

            Assert.Equal((3, 300, 300), (service.Level.level, service.Level.exp, service.Level.targetExp));
            // The stored session 3 becomes 4 on this load.
            Assert.Equal(4, service.Stats.session);
            Assert.Equal(Application.version, service.State.version);
            var backup = JsonIO.GetFromFile<MetaState>(Path.Combine(dir, MetaStateFixer.metaBackupFileName));
            // The backup holds the state as it was loaded, before any repair.
            Assert.Equal(("0.1", 5), (backup.version, backup.level.level));
            Assert.True(File.Exists(Path.Combine(dir, MetaStateFixer.metaBackupSuccessfulFileName)));
        }

        [Fact]
        public void ContentNoLongerInTheSettingsIsDroppedAndRemovedCapitalUpgradesAreRefundedAtTheirPrice()
        {
            var state = Stored();
            state.economy.metaCurrencies["Gone"] = 4;
            state.savesSupport.currentRunRewards.Add(new MetaCurrency("Gone", 1));
            state.capitalState.unlockedUpgrades = new HashSet<string> { "OldA", "OldB" };
            state.capitalState.unlockedUpgradesPrices["OldA"] = new[] { new MetaCurrency("Food", 2) };
            // The refunds add up per currency: Food 2 + 3 = 5, Amber 1.
            state.capitalState.unlockedUpgradesPrices["OldB"] = new[] { new MetaCurrency("Food", 3), new MetaCurrency("Amber", 1) };
            state.gamesHistory.records.Add(new GameHistoryState
            {
                races = new() { ["Human"] = 1, ["Gone"] = 1 }, cornerstones = new() { "Gone" }, buildings = new() { "Gone" }, modifiers = new() { "Gone" },
            });

            Fix(state);

            Assert.Empty(state.economy.metaCurrencies);
            Assert.Empty(state.savesSupport.currentRunRewards);
            Assert.Empty(state.capitalState.unlockedUpgrades);
            Assert.Equal(new Dictionary<string, int> { ["Food"] = 5, ["Amber"] = 1 }, state.capitalState.upgradesRefunds);
            var record = state.gamesHistory.records[0];
            Assert.Equal(new[] { "Human" }, record.races.Keys);
            Assert.Empty(record.cornerstones);
            Assert.Empty(record.buildings);
            Assert.Empty(record.modifiers);
            Assert.True(File.Exists(Path.Combine(dir, MetaStateFixer.metaBackupSuccessfulFileName)));
        }

        [Fact]
        public void AFailedRepairStepKeepsTheEarlierRepairsAndTheStateButWritesNoLastSuccessfulCopy()
        {
            var state = Stored();
            state.level.level = 5;
            // The test expects a repair step to fail on this record with nothing set.
            state.gamesHistory.records.Add(new GameHistoryState());

            // The same instance comes back even though a step failed.
            Assert.Same(state, Fix(state));

            // The level cap applied before the failure is kept (5 becomes 3).
            Assert.Equal(3, state.level.level);
            Assert.False(File.Exists(Path.Combine(dir, MetaStateFixer.metaBackupSuccessfulFileName)));
        }

        [Fact]
        public void ASaveMadeMidTutorialResumesAtThatTutorialsEndAndMarksItFinished()
        {
            var state = Stored();
            state.tutorial.phase = TutorialPhase.Wood;
            state.tutorial.persistentPhase = TutorialPhase.World;

            Fix(state);

            Assert.Equal((TutorialPhase.Tut1End, TutorialPhase.Tut1End), (state.tutorial.phase, state.tutorial.persistentPhase));
            Assert.Equal(new[] { MainController.Instance.Settings.tutorialsConfig.tut1Config.Name }, state.tutorial.finishedTutorials);
        }

        [Fact]
        public void SpendingLowersOnlyTheBalanceWhileGainsRaiseTheBalanceTheCycleAndTheLifetimeTotals()
        {
            // These are the running game's services, not the temporary folder's.
            var economy = MetaController.Instance.MetaServices.MetaEconomyService;
            var state = MetaController.Instance.MetaServices.MetaStateService.Economy;
            const string name = "TestCurrency";
            try
            {
                // An amount of 0 is always had, even with no entry for the currency.
                Assert.True(economy.Have(new MetaCurrency(name, 0)));
                Assert.False(economy.Have(new MetaCurrency(name, 1)));

                economy.Add(new MetaCurrency(name, 5));
                economy.Remove(new MetaCurrency(name, 3));

                // Adding 5 and removing 3 leaves a balance of 2, while the cycle and lifetime
                // totals both stay at 5.
                Assert.Equal((2, 5, 5L), (economy.GetAmount(name), economy.GetCycleAmount(name), economy.GetLifetimeAmount(name)));
                Assert.True(economy.Have(new MetaCurrency(name, 2)));
                Assert.False(economy.Have(new MetaCurrency(name, 3)));
            }
            finally
            {
                // All three dictionaries are cleared so that no test currency is left in the
                // shared game.
                state.metaCurrencies.Remove(name);
                state.currentCycleMetaCurrencies.Remove(name);
                state.lifetimeMetaCurrencies.Remove(name);
            }
        }
    }
}
