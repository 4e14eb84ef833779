using System;
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>Three starts on one folder: a bug report; then corrupt saves, left alone; then answered.</summary>
    public class AppJobRuns : IDisposable
    {
        public readonly string Folder = Directory.CreateTempSubdirectory("rendania-app-").FullName;
        public readonly (int code, string output) First, Unanswered, Answered;
        public readonly string MetaLeft;
        public string Save(string file) => Path.Combine(Folder, file);

        public AppJobRuns()
        {
            First = HostRun.Start(Folder, "key F8", "click SubmitReportButton");
            // the meta save's backup holds a goal reached in an earlier session; the saves themselves are garbage
            var meta = JObject.Parse(File.ReadAllText(Save("MetaSave.save")));
            meta["goals"]["goals"] = JArray.Parse("[{ model: 'FinishGames', amount: 1, completed: true, shown: true }]");
            File.WriteAllText(Save("MetaSave_Backup.save"), meta.ToString());
            File.WriteAllText(Save("MetaSave.save"), "garbage");
            File.WriteAllText(Save("Profiles.save"), "garbage");
            Unanswered = HostRun.Start(Folder);
            MetaLeft = File.ReadAllText(Save("MetaSave.save"));
            Answered = HostRun.Start(Folder, "click Delete", "click Backup", "wait 3");
        }

        public void Dispose() => Directory.Delete(Folder, true);
    }

    public class AppJobsTests : IClassFixture<AppJobRuns>
    {
        readonly AppJobRuns runs;
        public AppJobsTests(AppJobRuns runs) => this.runs = runs;

        [Fact]
        public void F8ReportIsWrittenWithTheLog()
        {
            var report = Directory.GetFiles(runs.Save("UserReports"))[0];
            Assert.Contains("User report sent: " + report, runs.First.output);
            Assert.NotEmpty((JArray)JObject.Parse(File.ReadAllText(report))["Events"]);
        }

        [Fact]
        public void MenuAnalyticsReachTheDebugSender() => Assert.Contains("[ANL] FTUE [Step, MenuLanding]", runs.First.output);

        [Fact]
        public void LightingWithoutADeviceStaysOff()
        {
            Assert.Contains("[COR] Init failed: System.InvalidOperationException: No Corsair device", runs.First.output);
            Assert.True(runs.First.code == 0, runs.First.output);
        }

        [Fact]
        public void CorruptSavesAskBeforeTheyAreReplaced()
        {
            Assert.Contains("[POP] Show SaveCorruptionPopup", runs.Unanswered.output);
            Assert.DoesNotContain("Loaded: app services", runs.Unanswered.output);
            Assert.Contains("Read back: " + runs.Save("Profiles.save"), runs.Unanswered.output);
            Assert.Equal("garbage", runs.MetaLeft);
        }

        [Fact]
        public void DeleteAndBackupGoOnLoading()
        {
            var output = runs.Answered.output;
            Assert.True(output.IndexOf("Loaded: app services") > output.IndexOf("> click Delete"), output);
            Assert.True(output.IndexOf("Loaded: meta services") > output.IndexOf("> click Backup"), output);
            Assert.False(File.Exists(runs.Save("Profiles.save")));
        }

        [Fact]
        public void GoalReachedUnlocksItsAchievementOnThePlatform() =>
            Assert.Contains("[ACH] Would unlock FINISH_GAMES", runs.Answered.output);
    }
}
