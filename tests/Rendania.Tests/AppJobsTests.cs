/*
 * Starts the game four times on one temporary folder, each start working on the files the previous
 * one left. The starts cover the F8 user report, the startup analytics and lighting messages, the
 * popup for corrupt saves left unanswered, that popup's answers, and the confirmations for saves
 * of another version. Between starts, the constructor edits the saves directly as JSON or writes
 * garbage into them. The fixture is shared by all tests in AppJobsTests, so the four starts happen
 * once and each test only reads their captured exit codes, output or files.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>
    /// Four starts on one folder: a bug report; then corrupt saves, left alone; then answered; then world and game saves
    /// of another version, confirmed.
    /// </summary>
    public class AppJobRuns : IDisposable
    {
        /// <summary>
        /// Each fixture gets a fresh folder, and Dispose deletes it with everything the starts
        /// wrote.
        /// </summary>
        public readonly string Folder = Directory.CreateTempSubdirectory("rendania-app-").FullName;
        /// <summary>
        /// The exit code and printed output of each start, filled in the order the constructor runs
        /// them.
        /// </summary>
        public readonly (int code, string output) First, Unanswered, Answered, OtherVersion;
        /// <summary>
        /// The meta save's text right after the unanswered start, kept to show that the start did
        /// not overwrite the garbage.
        /// </summary>
        public readonly string MetaLeft;
        public readonly JObject MetaBefore;
        public string Save(string file) => Path.Combine(Folder, file);

        public AppJobRuns()
        {
            // The later steps parse MetaSave.save, so this start has to write it first; F8 and the
            // submit click produce the user report.
            First = HostRun.Start(Folder, "key F8", "click SubmitReportButton");
            // the meta save's backup holds a goal reached in an earlier session; the saves themselves are garbage
            var meta = JObject.Parse(File.ReadAllText(Save("MetaSave.save")));
            // The backup gets a completed FinishGames goal, so a start that falls back on the
            // backup has a reached goal to act on.
            meta["goals"]["goals"] = JArray.Parse("[{ model: 'FinishGames', amount: 1, completed: true, shown: true }]");
            File.WriteAllText(Save("MetaSave_Backup.save"), meta.ToString());
            File.WriteAllText(Save("MetaSave.save"), "garbage");
            File.WriteAllText(Save("Profiles.save"), "garbage");
            // No commands are given, so the corruption popup is never answered.
            Unanswered = HostRun.Start(Folder);
            MetaLeft = File.ReadAllText(Save("MetaSave.save"));
            // Contact, Delete and Backup answer the popup in turn, and the wait lets loading go on
            // after the last answer.
            Answered = HostRun.Start(Folder, "click Contact", "click Delete", "click Backup", "wait 3");
            // the answered start loaded the meta save's backup and wrote no meta save
            MetaBefore = meta;
            // DeepClone keeps these edits out of MetaBefore, which is the same object as meta.
            // Setting both support codes to "old" makes the world and game saves count as another
            // version.
            var other = (JObject)meta.DeepClone();
            other["savesSupport"]["worldSupportCode"] = other["savesSupport"]["gameSupportCode"] = "old";
            // With an active game, a game save confirmation follows the world one.
            other["gameplay"]["hasActiveGame"] = true;
            // the discarded game's rewards, which its notice shows
            other["savesSupport"]["currentRunRewards"] = JArray.Parse("[{ name: 'Coins', amount: 40 }]");
            File.WriteAllText(Save("MetaSave.save"), other.ToString());
            File.WriteAllText(Save("WorldSave.save"), "{}");
            File.WriteAllText(Save("Save.save"), "{}");
            // There is one Confirm for each of the two version popups.
            OtherVersion = HostRun.Start(Folder, "click Confirm", "click Confirm", "wait 1");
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
            // This takes the first report file, and the log line must name its full path.
            var report = Directory.GetFiles(runs.Save("UserReports"))[0];
            Assert.Contains("User report sent: " + report, runs.First.output);
            Assert.NotEmpty((JArray)JObject.Parse(File.ReadAllText(report))["Events"]);
        }

        [Fact]
        public void MenuAnalyticsReachTheDebugSender() => Assert.Contains("[ANL] FTUE [Step, MenuLanding]", runs.First.output);

        [Fact]
        public void LightingWithoutADeviceStaysOff()
        {
            // The lighting init failure is only logged, and the start still exits with code 0.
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
        public void ContactOpensTheSupportAddressAndDeleteAndBackupGoOnLoading()
        {
            var output = runs.Answered.output;
            Assert.Matches(@"> click Contact\r?\nOpenURL: \S", output);
            // IndexOf returns -1 for absent text, so a missing load line fails this ordering check
            // as well.
            Assert.True(output.IndexOf("Loaded: app services") > output.IndexOf("> click Delete"), output);
            Assert.True(output.IndexOf("Loaded: meta services") > output.IndexOf("> click Backup"), output);
            Assert.False(File.Exists(runs.Save("Profiles.save")));
        }

        [Fact]
        public void GoalReachedUnlocksItsAchievementOnThePlatform() =>
            Assert.Contains("[ACH] Would unlock FINISH_GAMES", runs.Answered.output);

        [Fact]
        public void SavesOfAnotherVersionAskThenTheWorldIsMadeAnewAndTheGameCountsAsWonWithItsRewards()
        {
            var output = runs.OtherVersion.output;
            Assert.True(runs.OtherVersion.code == 0, output);
            var world = output.IndexOf("[POP] Show WorldSaveSupportPopup");
            var game = output.IndexOf("[POP] Show GameSaveSupportPopup");
            // Checking world > 0 also rules out -1. IndexOf finds the first Confirm, so the world
            // popup must come before it and the game popup after it.
            Assert.True(world > 0 && world < output.IndexOf("> click Confirm") && game > output.IndexOf("> click Confirm"), output);
            Assert.True(output.IndexOf("[Map Gen] Generate map from seed") > game, output);
            Assert.False(File.Exists(runs.Save("Save.save")));
            var meta = JObject.Parse(File.ReadAllText(runs.Save("MetaSave.save")));
            // gamesWon is one higher than in the backup, and the discarded game's 40 Coins reach
            // the economy.
            Assert.Equal((int)runs.MetaBefore["stats"]["gamesWon"] + 1, (int)meta["stats"]["gamesWon"]);
            Assert.Equal(40, (int)meta["economy"]["metaCurrencies"]["Coins"]);
            Assert.NotEqual("{}", File.ReadAllText(runs.Save("WorldSave.save")));
        }
    }
}
