/*
 * SettlementRuns starts the host twice on one data folder. The first start plays a new profile's
 * tutorial game and saves it, and Saved is parsed from Save.save. The second start loads that save
 * and saves again, giving Resaved. SettlementTests compare the two saves and outputs. EmbarkTests
 * instead drive the shared in-process game through Host.Program.Play. They switch the tutorial
 * phase and, in finally, restore it, the active-game flag and the world map.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>Starts of host/ on one data folder: a new profile's tutorial game (its first texts continued, which lets time run), then a second start that continues it.</summary>
    public class SettlementRuns : IDisposable
    {
        public readonly string Folder = Directory.CreateTempSubdirectory("rendania-settlement-").FullName;
        /// <summary>
        /// These fields hold the exit code and printed output of each host start.
        /// </summary>
        public readonly (int code, string output) NewProfile, Continued;
        public readonly JObject Saved, Resaved;

        public SettlementRuns()
        {
            // Each "click TutorialContinue" answers a tutorial text, and the waits in between give
            // the next text time to show before the reputation pick and the final save.
            NewProfile = HostRun.Start(Folder, "click NewGameButton", "key Escape", "wait 6", "click TutorialContinue", "wait 5", "click TutorialContinue",
                "wait 2", "click ReputationRewardButton", "click BlueprintButton", "wait 20", "game.save");
            // Saved must be parsed before the second start runs, because that start overwrites
            // Save.save.
            Saved = Game();
            Continued = HostRun.Start(Folder, "click LoadGameButton", "game.save");
            Resaved = Game();
        }

        /// <summary>
        /// The file is re-read on every call, so each call reflects the latest save.
        /// </summary>
        JObject Game() => JObject.Parse(File.ReadAllText(Path.Combine(Folder, "Save.save")));

        public void Dispose() => Directory.Delete(Folder, true);
    }

    public class SettlementTests : IClassFixture<SettlementRuns>
    {
        readonly SettlementRuns runs;
        public SettlementTests(SettlementRuns runs) => this.runs = runs;

        /// <summary>
        /// Each villager becomes a string of id, name and profession, kept in the saved order, so
        /// comparing two arrays also compares their order.
        /// </summary>
        static string[] Villagers(JObject game) => game["actors"]["villagers"].Select(v => $"{v["id"]} {v["name"]} {v["profession"]}").ToArray();

        [Fact]
        public void ANewProfileReachesARunningTutorialGameThroughTheIntro()
        {
            var output = runs.NewProfile.output;
            Assert.True(runs.NewProfile.code == 0, output);
            Assert.Contains("Back consumed by IntroController", output);
            Assert.Contains("Loaded: game services", output);
            // the tutorial holds time until its texts are continued, then lets it run
            var unlocked = output.IndexOf("[TUT] has moved to TimeControl");
            // The speed change must be printed after the tutorial moves to TimeControl.
            Assert.True(unlocked > 0 && output.IndexOf("[Speed] Change speed to 1") > unlocked, output);
            Assert.Contains("[CAL] Moved to 1:Drizzle:Second", output);
            Assert.Equal(3, Villagers(runs.Saved).Length);
            Assert.Contains(Villagers(runs.Saved), v => v.EndsWith(" Firekeeper"));
            // The game clock must have passed 20 seconds.
            Assert.True((float)runs.Saved["engine"]["time"] >= 20f);
        }

        [Fact]
        public void ASavedGameIsContinuedByASecondStart()
        {
            Assert.True(runs.Continued.code == 0, runs.Continued.output);
            Assert.Contains("[Loading] Loading from save completed.", runs.Continued.output);
            // The continued game must hold the same villagers in the same order.
            Assert.Equal(Villagers(runs.Saved), Villagers(runs.Resaved));
            // The resaved clock may only have moved up to 1 second beyond the first save's time.
            Assert.InRange((float)runs.Resaved["engine"]["time"], (float)runs.Saved["engine"]["time"], (float)runs.Saved["engine"]["time"] + 1);
        }
    }
}

namespace Rendania.Tests
{
    using Rendania.Controller;
    using Rendania.Tutorial.Model;

    /// <summary>
    /// A returning player's embark, typed in process on the shared game: world fields all bear the name the engine
    /// gives a copy (WorldField(Clone)), so the test names the field it picks before clicking it.
    /// </summary>
    [Collection("Game")]
    public class EmbarkTests
    {
        readonly GameFixture game;
        public EmbarkTests(GameFixture game)
        {
            this.game = game;
            // The world map is prepared again before each test, because xUnit builds this class
            // for every test.
            TheWorldMap.Ensure();
        }

        static void Play(params string[] lines)
        {
            // The lines are handed to the in-process host one at a time, in the order given.
            foreach (var line in lines) Host.Program.Play(line);
        }

        [Fact]
        public void AnEmbarkOnAPickedFieldStartsARegularGameThatQuitsSavedAndContinues()
        {
            var meta = MetaController.Instance.MetaServices;
            // The current phase is kept so that finally can restore it for the other tests in the
            // shared collection.
            var phase = meta.TutorialService.Phase.Value;
            meta.TutorialService.ResetTo(TutorialPhase.WorldEnd);
            try
            {
                var map = World.Map;
                // The test takes the first field of the default biome that can be picked; First
                // throws when none exists.
                var field = map.FieldsMap.Values.First(f => f.Biome == World.Settings.defaultBiome && map.CanBePicked(f));
                // Every field shares the clone name, so the picked field gets a unique name that
                // the click line can target.
                field.name = "PickedField";
                Play("click PickedField", "click ConfirmButton", "click ConfirmButton");
                var services = GameController.Instance.GameServices;
                Assert.True(services.Loaded);
                // The game must have started on the picked field, in the biome named Default, and
                // outside the tutorial.
                Assert.Equal((field.CubicPos, "Default", false), (services.StateService.Conditions.worldMapField, services.BiomeService.CurrentBiome.Name, services.StateService.Conditions.isTutorial));
                // Names are sorted because the dictionary's order is not part of what the test
                // compares.
                var villagers = services.VillagersService.Villagers.Values.Select(v => v.state.name).OrderBy(n => n).ToArray();
                Assert.NotEmpty(villagers);
                Play("key Space", "wait 2", "click GameMenuButton", "click QuitGameButton");
                // Quitting the game must clear the game controller's instance.
                Assert.Null(GameController.Instance);
                // The clock is read from the save written on quit, before the game is loaded
                // again.
                var time = (float)JObject.Parse(File.ReadAllText(Path.Combine(game.Folder, "Save.save")))["engine"]["time"];
                Play("click LoadGameButton");
                services = GameController.Instance.GameServices;
                Assert.Equal(villagers, services.VillagersService.Villagers.Values.Select(v => v.state.name).OrderBy(n => n));
                // The loaded clock may only be up to 1 second beyond the saved time.
                Assert.InRange(services.GameTimeService.Time, time, time + 1);
            }
            finally
            {
                // Clearing the active-game flag and restoring the phase and map returns the shared
                // game to its state before the test, even after a failed assertion.
                meta.MetaStateService.Gameplay.hasActiveGame = false;
                meta.TutorialService.ResetTo(phase);
                TheWorldMap.Ensure();
            }
        }
    }
}
