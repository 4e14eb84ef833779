/*
 * Two full runs of the host program share one temporary data folder, and the tests check what each
 * run printed and what it left on disk. xUnit builds StartRuns once for the whole StartTests class
 * and disposes it, deleting the folder, after the last test. The first run clicks the new game
 * button and the second only quits, so anything the second run reports as read back must come from
 * files the first one wrote. SaveUpgradeTests is separate: it seeds its own folder with a
 * hand-written meta save before starting the host.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>Two starts of host/ on one data folder, as the README runs it.</summary>
    public class StartRuns : IDisposable
    {
        public readonly string Folder = Directory.CreateTempSubdirectory("rendania-test-").FullName;
        public readonly (int code, string output) First, Second;
        public readonly JObject FirstMeta;
        public string Save(string file) => Path.Combine(Folder, file);
        /// <summary>
        /// Returns null when the file is absent, so a test that indexes into a missing save fails
        /// with a null reference rather than an assertion message.
        /// </summary>
        public JObject Read(string file) => File.Exists(Save(file)) ? JObject.Parse(File.ReadAllText(Save(file))) : null;

        public StartRuns()
        {
            // FirstMeta must be read between the two runs, because the second start may write
            // MetaSave.save again and the account comparison needs the first run's copy.
            First = HostRun.Start(Folder, "click NewGameButton");
            FirstMeta = Read("MetaSave.save");
            Second = HostRun.Start(Folder, "click QuitAppButton");
        }

        public void Dispose() => Directory.Delete(Folder, true);
    }

    public class StartTests : IClassFixture<StartRuns>
    {
        readonly StartRuns runs;
        public StartTests(StartRuns runs) => this.runs = runs;

        [Fact]
        public void AppStartLoadsTheAppServices() => Assert.Contains("Loaded: app services", runs.First.output);

        [Fact]
        public void MetaLoadSavesANewProfileThatTheSecondStartReadsBack()
        {
            Assert.Contains("Loaded: meta services", runs.First.output);
            Assert.Contains("Written: " + runs.Save("Profiles.save"), runs.Second.output);
            Assert.Contains("Written: " + runs.Save("MetaSave.save"), runs.First.output);
            Assert.Contains("Read back: " + runs.Save("MetaSave.save"), runs.Second.output);
            // Equal creation timestamps in the first and second copies of the meta save show the
            // second start kept the existing account instead of making a new one.
            Assert.Equal((long)runs.FirstMeta["account"]["creationTimestamp"], (long)runs.Read("MetaSave.save")["account"]["creationTimestamp"]);
        }

        [Fact]
        public void WorldMapIsGeneratedAndSaved()
        {
            Assert.True(runs.First.code == 0, runs.First.output);
            Assert.Contains("Loaded: world services", runs.First.output);
            Assert.Contains("Written: " + runs.Save("WorldSave.save"), runs.First.output);
            // The cast throws if "fields" is missing or is not an array, which also fails the
            // test.
            Assert.NotEmpty((JArray)runs.Read("WorldSave.save")["fields"]);
            Assert.True(runs.Second.code == 0, runs.Second.output);
            Assert.Contains("Read back: " + runs.Save("WorldSave.save"), runs.Second.output);
            // The host echoes each scripted command after "> ", so this confirms the quit command
            // was actually reached.
            Assert.Contains("> click QuitAppButton", runs.Second.output);
        }
    }

    /// <summary>A save from before the seals, its highest won difficulty carried over to the first seal by the save-upgrade question.</summary>
    public class SaveUpgradeTests
    {
        [Fact]
        public void TheTransferToTheFirstSealGeneratesTheNextMapWithItsContractedSeals()
        {
            var folder = Directory.CreateTempSubdirectory("rendania-upgrade-").FullName;
            try
            {
                // The seeded save holds only stats.highestWonDifficulty = 3, with every other
                // section absent.
                File.WriteAllText(Path.Combine(folder, "MetaSave.save"), "{ \"stats\": { \"highestWonDifficulty\": 3 } }");
                var (code, output) = HostRun.Start(folder, "click Option 2");
                Assert.True(code == 0 && output.Contains("Loaded: meta services"), output);
                var seals = JObject.Parse(File.ReadAllText(Path.Combine(folder, "WorldSave.save")))["seals"];
                // Order() sorts the model names, so the comparison ignores the order of the seals
                // in the file: it expects exactly two entries of each model.
                Assert.Equal(new[] { "Seal1", "Seal1", "Seal2", "Seal2" }, seals.Select(s => (string)s["Value"]["model"]).Order());
            }
            finally { Directory.Delete(folder, true); }
        }
    }
}
