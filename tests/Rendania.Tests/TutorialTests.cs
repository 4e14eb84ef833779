using System;
using System.IO;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Controller;
using Rendania.Model.Configs;
using Rendania.Model.Meta;
using Rendania.Model.State;
using Rendania.Services;
using Rendania.Services.World;
using Rendania.Tutorial.Model;
using UnityEngine;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>
    /// A fresh profile's world map goes on into the first tutorial's intro (not described by host/), which leaves the
    /// world map a moment after the start: let that happen once, then come back to the world map with the tutorial
    /// games marked done, so that the world's services stay up for the tests that need them.
    /// </summary>
    /// <summary>The tutorial phase rules: which phase is active, progress, skipping, the per-tutorial ranges and the world's tutorial start.</summary>
    [Collection("Game")]
    public class TutorialTests : IDisposable
    {
        readonly GameFixture game;
        /// <summary>
        /// Captured before the constructor reassigns persistentDataPath, so Dispose can restore the
        /// game's own folder.
        /// </summary>
        readonly string gameFolder = Application.persistentDataPath;
        readonly string dir = Directory.CreateTempSubdirectory("rendania-tut-").FullName;
        readonly TutorialState saved;

        /// <summary>
        /// Static getters look the service up through the singleton on each access instead of
        /// holding a reference.
        /// </summary>
        static ITutorialService Tutorial => MetaController.Instance.MetaServices.TutorialService;
        static IMetaStateService Meta => MetaController.Instance.MetaServices.MetaStateService;

        public TutorialTests(GameFixture game)
        {
            this.game = game;
            TheWorldMap.Ensure();
            Application.persistentDataPath = dir;
            // Copies the three fields into a new object, so that tests changing Meta.Tutorial do
            // not also change the snapshot.
            saved = Clone(Meta.Tutorial);
        }

        public void Dispose()
        {
            // The persistent phase is restored both in the meta state and in the service's
            // observable value, because tests read and write each of them separately.
            Tutorial.ResetTo(saved.phase);
            Meta.Tutorial.persistentPhase = saved.persistentPhase;
            Tutorial.PersistentPhase.Value = saved.persistentPhase;
            Meta.Tutorial.introCompleted = saved.introCompleted;
            Application.persistentDataPath = gameFolder;
            Directory.Delete(dir, true);
        }

        static TutorialState Clone(TutorialState s) => new() { phase = s.phase, persistentPhase = s.persistentPhase, introCompleted = s.introCompleted };

        /// <summary>
        /// Builds a tutorials config with four fresh tutorial configs named Tut1 to Tut4, each with
        /// an empty reward array, and returns them through tuts so tests can check identity and
        /// attach rewards.
        /// </summary>
        static TutorialsConfig Config(out TutorialGameConfig[] tuts)
        {
            var config = ScriptableObject.CreateInstance<TutorialsConfig>();
            tuts = new TutorialGameConfig[4];
            for (int i = 0; i < 4; i++)
            {
                tuts[i] = ScriptableObject.CreateInstance<TutorialGameConfig>();
                tuts[i].name = "Tut" + (i + 1);
                tuts[i].rewards = new Model.Meta.MetaRewardModel[0];
            }
            (config.tut1Config, config.tut2Config, config.tut3Config, config.tut4Config) = (tuts[0], tuts[1], tuts[2], tuts[3]);
            return config;
        }

        /// <summary>
        /// Each reward carries its own new race whose name is built from the reward's, so the test
        /// can later look for exactly that race in the unlocked content and remove it.
        /// </summary>
        static RaceMetaRewardModel Reward(string name)
        {
            var reward = ScriptableObject.CreateInstance<RaceMetaRewardModel>();
            reward.name = "TutorialTests-" + name;
            reward.race = ScriptableObject.CreateInstance<Model.RaceModel>();
            reward.race.name = reward.name + "-race";
            return reward;
        }

        /// <summary>
        /// Each case sets the current phase and states whether the tutorial should count as active
        /// there.
        /// </summary>
        [Theory]
        [InlineData(TutorialPhase.None, false)]
        [InlineData(TutorialPhase.World, false)]
        [InlineData(TutorialPhase.Tut1_Introduction, true)]
        [InlineData(TutorialPhase.GameEnd, false)]
        [InlineData(TutorialPhase.WorldTut2Start, true)]
        [InlineData(TutorialPhase.Tut2End, false)]
        [InlineData(TutorialPhase.WorldStart, true)]
        [InlineData(TutorialPhase.WorldEnd, false)]
        [InlineData(TutorialPhase.GameTut2Start, true)]
        [InlineData(TutorialPhase.Tut3End, false)]
        public void TheTutorialIsActiveOnlyInsideItsPhaseRanges(TutorialPhase phase, bool active)
        {
            Tutorial.ResetTo(phase);

            Assert.Equal(active, Tutorial.IsActive());
        }

        [Fact]
        public void ProgressRaisesThePersistentPhaseOnlyForwardAndTheMainTutorialEndsWithTheReport()
        {
            // The persistent phase starts at None, so progressing to WorldIntro is expected to
            // raise both the current and the persistent phase to WorldIntro.
            Tutorial.ResetTo(TutorialPhase.None);
            Meta.Tutorial.persistentPhase = TutorialPhase.None;
            Tutorial.Progress(TutorialPhase.WorldIntro);
            Assert.Equal((TutorialPhase.WorldIntro, TutorialPhase.WorldIntro), (Meta.Tutorial.phase, Tutorial.PersistentPhase.Value));

            Tutorial.ResetTo(TutorialPhase.Tut1End);
            // Progressing from Tut1End to Tut2Input moves the current phase but is expected to
            // leave the persistent phase at WorldIntro.
            Tutorial.Progress(TutorialPhase.Tut2Input);
            Assert.Equal((TutorialPhase.Tut2Input, TutorialPhase.WorldIntro), (Tutorial.Phase.Value, Meta.Tutorial.persistentPhase));
            Assert.False(Tutorial.IsMainFinished());

            // After progressing to ReportEnd and resetting the current phase to None, the main
            // tutorial must still count as finished, so that result does not depend on the current
            // phase.
            Tutorial.Progress(TutorialPhase.ReportEnd);
            Tutorial.ResetTo(TutorialPhase.None);
            Assert.True(Tutorial.IsMainFinished());
        }

        [Fact]
        public void SkippingEndsTheTutorialsCountsTwoGamesGrantsTheRewardsAndSaves()
        {
            var settings = MainController.Instance.Settings;
            var config = settings.tutorialsConfig;
            var stats = (Meta.Stats.gamesFinished, Meta.Gameplay.hasActiveGame);
            settings.tutorialsConfig = Config(out var tuts);
            var rewards = new[] { Reward("new"), Reward("active"), Reward("later") };
            (tuts[0].rewards, tuts[1].rewards, tuts[3].rewards) = (new[] { rewards[0] }, new[] { rewards[1] }, new[] { rewards[2] });
            Meta.Rewards.activeRewards.Add(rewards[1].Name);
            try
            {
                // One finished game and an active game before the skip; the assertions below
                // expect two finished games and no active game afterwards.
                Meta.Stats.gamesFinished = 1;
                Meta.Gameplay.hasActiveGame = true;
                Tutorial.ResetTo(TutorialPhase.Wood);
                Meta.Tutorial.introCompleted = false;

                Tutorial.SkipTutorial();

                Assert.Equal((TutorialPhase.WorldEnd, TutorialPhase.WorldEnd, true), (Meta.Tutorial.phase, Meta.Tutorial.persistentPhase, Meta.Tutorial.introCompleted));
                Assert.Equal((2, false), (Meta.Stats.gamesFinished, Meta.Gameplay.hasActiveGame));
                // Only the race of tutorial 1's reward is expected to be unlocked; neither the
                // already active reward of tutorial 2 nor tutorial 4's reward adds its race.
                Assert.Equal(new[] { true, false, false }, rewards.Select(r => Meta.Content.races.Contains(r.race.Name)));
                // Reading the meta save from the temporary folder shows the skip wrote the new
                // persistent phase to disk.
                Assert.Equal(TutorialPhase.WorldEnd, JsonIO.GetFromFile<MetaState>(Path.Combine(dir, MetaStateService.MetaSaveFileName)).tutorial.persistentPhase);
            }
            finally
            {
                // Restores the real config, undoes every reward and race the test added and puts
                // the two stats back, even when an assertion failed.
                settings.tutorialsConfig = config;
                foreach (var reward in rewards)
                {
                    Meta.Rewards.activeRewards.Remove(reward.Name);
                    Meta.Content.races.Remove(reward.race.Name);
                }
                (Meta.Stats.gamesFinished, Meta.Gameplay.hasActiveGame) = stats;
            }
        }

        [Fact]
        public void EachTutorialsPhasesMapToItsConfigAndEachStartsWhereThePreviousEnds()
        {
            // A freshly built config, so these checks do not touch the game's settings.
            var config = Config(out var tuts);

            Assert.Same(tuts[0], config.GetConfigFor(TutorialPhase.Tut1_Introduction));
            Assert.Same(tuts[0], config.GetConfigFor(TutorialPhase.Tut1_EndTopics));
            Assert.Same(tuts[1], config.GetConfigFor(TutorialPhase.Tut2_StartCamp));
            Assert.Same(tuts[1], config.GetConfigFor(TutorialPhase.Tut2End));
            Assert.Same(tuts[2], config.GetConfigFor(TutorialPhase.Tut3End));
            Assert.Same(tuts[3], config.GetConfigFor(TutorialPhase.Tut4_EndTopics));
            // A world phase belongs to no tutorial game and is expected to throw rather than
            // return a config.
            Assert.Throws<NotImplementedException>(() => config.GetConfigFor(TutorialPhase.WorldIntro));

            Assert.Equal(TutorialPhase.None, config.GetStartPhaseFor(tuts[0]));
            // Each tutorial starts at the phase where the previous one ends, so the four ranges
            // follow one another with no gap.
            for (int i = 1; i < 4; i++)
                Assert.Equal(config.GetEndPhaseFor(tuts[i - 1]), config.GetStartPhaseFor(tuts[i]));
            Assert.Equal(TutorialPhase.Tut4End, config.GetEndPhaseFor(tuts[3]));
        }

        [Fact]
        public void TheWorldStartsNoTutorialGameOnceTheGamesAreDoneAndOnlyLogsAHalfFinishedOne()
        {
            var phase = Tutorial.PersistentPhase.Value;
            try
            {
                // Two cases: with the persistent phase at EndOfMetaIntro no error is expected, and
                // with it at Wood exactly one logged error is expected.
                foreach (var (persistent, errors) in new[] { (TutorialPhase.EndOfMetaIntro, 0), (TutorialPhase.Wood, 1) })
                {
                    Tutorial.PersistentPhase.Value = persistent;
                    Tutorial.ResetTo(TutorialPhase.Tut4End);
                    // Errors are counted before loading, so only those logged by this load are
                    // compared.
                    var count = game.Errors.Count;
                    var service = new WorldTutorialService();
                    // Load runs as a fire-and-forget task, and RunUntil steps the engine until the
                    // service reports it has loaded, giving up after 100.
                    service.Load().Forget();
                    Assert.True(Engine.RunUntil(() => service.Loaded, 100));

                    // In both cases the current phase stays at Tut4End, so loading the world
                    // starts no tutorial game.
                    Assert.Equal(TutorialPhase.Tut4End, Tutorial.Phase.Value);
                    Assert.Equal(errors, game.Errors.Count - count);
                }
            }
            finally
            {
                // Restores the observable persistent phase that the loop overwrote.
                Tutorial.PersistentPhase.Value = phase;
            }
        }
    }
}
