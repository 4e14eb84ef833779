using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>Starts of host/ on one data folder: a new profile's tutorial game, then a second start that continues it.</summary>
    public class SettlementRuns : IDisposable
    {
        public readonly string Folder = Directory.CreateTempSubdirectory("rendania-settlement-").FullName;
        public readonly (int code, string output) NewProfile, Continued;
        public readonly JObject Saved, Resaved;

        public SettlementRuns()
        {
            NewProfile = HostRun.Start(Folder, "click NewGameButton", "key Escape", "key Space", "wait 20", "game.save");
            Saved = Game();
            Continued = HostRun.Start(Folder, "click LoadGameButton", "game.save");
            Resaved = Game();
        }

        JObject Game() => JObject.Parse(File.ReadAllText(Path.Combine(Folder, "Save.save")));

        public void Dispose() => Directory.Delete(Folder, true);
    }

    public class SettlementTests : IClassFixture<SettlementRuns>
    {
        readonly SettlementRuns runs;
        public SettlementTests(SettlementRuns runs) => this.runs = runs;

        static string[] Villagers(JObject game) => game["actors"]["villagers"].Select(v => $"{v["id"]} {v["name"]} {v["profession"]}").ToArray();

        [Fact]
        public void ANewProfileReachesARunningTutorialGameThroughTheIntro()
        {
            var output = runs.NewProfile.output;
            Assert.True(runs.NewProfile.code == 0, output);
            Assert.Contains("Back consumed by IntroController", output);
            Assert.Contains("Loaded: game services", output);
            Assert.Contains("[Speed] Change speed to 1", output);
            Assert.Contains("[CAL] Moved to 1:Drizzle:Second", output);
            Assert.Equal(3, Villagers(runs.Saved).Length);
            Assert.Contains(Villagers(runs.Saved), v => v.EndsWith(" Firekeeper"));
            Assert.True((float)runs.Saved["engine"]["time"] >= 20f);
        }

        [Fact]
        public void ASavedGameIsContinuedByASecondStart()
        {
            Assert.True(runs.Continued.code == 0, runs.Continued.output);
            Assert.Contains("[Loading] Loading from save completed.", runs.Continued.output);
            Assert.Equal(Villagers(runs.Saved), Villagers(runs.Resaved));
            Assert.Equal((float)runs.Saved["engine"]["time"], (float)runs.Resaved["engine"]["time"], 2);
        }
    }
}
