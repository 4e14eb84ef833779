using System;
using System.IO;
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
        public JObject Read(string file) => File.Exists(Save(file)) ? JObject.Parse(File.ReadAllText(Save(file))) : null;

        public StartRuns()
        {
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
            Assert.Equal((long)runs.FirstMeta["account"]["creationTimestamp"], (long)runs.Read("MetaSave.save")["account"]["creationTimestamp"]);
        }

        [Fact]
        public void WorldMapIsGeneratedAndSaved()
        {
            Assert.True(runs.First.code == 0, runs.First.output);
            Assert.Contains("Loaded: world services", runs.First.output);
            Assert.Contains("Written: " + runs.Save("WorldSave.save"), runs.First.output);
            Assert.NotEmpty((JArray)runs.Read("WorldSave.save")["fields"]);
            Assert.True(runs.Second.code == 0, runs.Second.output);
            Assert.Contains("Read back: " + runs.Save("WorldSave.save"), runs.Second.output);
            Assert.Contains("> click QuitAppButton", runs.Second.output);
        }
    }
}
