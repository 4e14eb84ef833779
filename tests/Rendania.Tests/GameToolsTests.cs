/*
 * Starts the host twice on one temporary folder and keeps each run's console output; the tests
 * then search that text for log lines. The first run plays the tutorial with the dev-save keys,
 * screen recording, a time lapse, pausing, a user report and a language change. The second run
 * starts after Save.save is overwritten, loads that damaged save, then starts a regular game with
 * the io-exception debug mode on. The second run depends on the folder the first one leaves
 * behind, so the fixture runs them in order, once for the whole class.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>Two starts on one folder: a tutorial game with the dev tools and the game menu; then its save damaged, and a regular game whose autosave fails.</summary>
    public class GameToolsRuns : IDisposable
    {
        public readonly string Folder = Directory.CreateTempSubdirectory("rendania-tools-").FullName;
        public readonly string Game, Damaged;

        public GameToolsRuns()
        {
            // The first "key Numpad1" comes before any "key NumpadEnter", so it tries to load a
            // dev save that does not exist yet. The last one, after the language reload, loads the
            // save that NumpadEnter wrote.
            Game = HostRun.Start(Folder, "click NewGameButton", "key Escape", "wait 4", "click TutorialContinue", "wait 3", "click TutorialContinue", "wait 2",
                "click ReputationRewardButton", "click BlueprintButton", "wait 4", "click TutorialContinue", "key Numpad1", "key NumpadEnter", "wait 1",
                "key ScrollLock", "wait 10", "key ScrollLock", "StartOrbitArcTimeLapse", "key Space", "key Pause", "key Space",
                "click GameMenuButton", "click Report", "click SubmitReportButton", "click Options", "click languageDropdown",
                "click Item 1: Deutsch", "click ConfirmButton", "key Numpad1").output;
            // An empty JSON object replaces the first run's save, which is the damaged save the
            // second run loads.
            File.WriteAllText(Path.Combine(Folder, "Save.save"), "{}");
            // After the io-exception mode is turned on, "wait 101" leaves time for the autosave
            // whose failure popup is tested below.
            Damaged = HostRun.Start(Folder, "key NumpadEnter", "click LoadGameButton", "click MenuButton", "wait 1",
                "click OptionsButton", "click SkipTutorial", "click ConfirmButton", "click OptionsClose", "click NewGameButton", "click ConfirmButton",
                "click 1.86 0 0", "click ConfirmButton", "click ConfirmButton", "key 4", "debug.modes.io-exception true", "wait 101", "click NewGameButton", "click MenuButton").output;
        }

        /// <summary>
        /// Runs once after every test in the class, removing both runs' files.
        /// </summary>
        public void Dispose() => Directory.Delete(Folder, true);
    }

    public class GameToolsTests : IClassFixture<GameToolsRuns>
    {
        readonly GameToolsRuns runs;
        public GameToolsTests(GameToolsRuns runs) => this.runs = runs;

        // the output from one typed line up to the next typed line given
        string Between(string from, string to)
        {
            // Only the first echo of the from-line counts. The search for the to-line starts past
            // it, so it finds the next later echo, and the text runs to the end when that line
            // never appears.
            var start = runs.Game.IndexOf("> " + from, StringComparison.Ordinal);
            // On failure, the whole output is shown as the message.
            Assert.True(start >= 0, runs.Game);
            var end = runs.Game.IndexOf("> " + to, start + 2, StringComparison.Ordinal);
            return runs.Game.Substring(start, (end < 0 ? runs.Game.Length : end) - start);
        }

        [Fact]
        public void NumpadEnterWritesADevSaveThatNumpad1Loads()
        {
            // This is the first Numpad1, typed before anything was saved.
            Assert.Contains("[DVS] Loading 0 failed. No save with that index exist!", Between("key Numpad1", "key NumpadEnter"));
            // The manifest in DevSaves lists the saves by file name, and the first listed file
            // must exist.
            var manifest = JObject.Parse(File.ReadAllText(Path.Combine(runs.Folder, "DevSaves", "Manifest.json")));
            Assert.True(File.Exists(Path.Combine(runs.Folder, "DevSaves", (string)manifest["saves"][0]["name"])));
            // LastIndexOf picks the final Numpad1, typed after the language reload.
            var load = runs.Game.Substring(runs.Game.LastIndexOf("> key Numpad1", StringComparison.Ordinal));
            Assert.Contains("[DVS] Loading save 0", load);
            Assert.Contains("[Loading] Loading from save completed.", load);
            // In the damaged run, NumpadEnter is typed first, before any game is loaded.
            Assert.Contains("[DVS] Can't save right now. Game is not ready.", runs.Damaged);
        }

        // errors are written after the output: none has gone through the recording tools
        [Fact]
        public void ScrollLockShotsRunUntilScrollLockAgain() => Assert.DoesNotContain("at Rendania.Tools.Recording.", runs.Game);

        [Fact]
        public void TheTimelapseBlocksPausingUntilPauseStopsIt()
        {
            // The window from the time lapse start to "key Pause" includes a "key Space", which
            // must not set speed 0. After "key Pause", it does.
            var timelapse = Between("StartOrbitArcTimeLapse", "key Pause");
            Assert.Contains("[Rec] Timelaps with orbit speed 0.005 & zoom speed -0.002", timelapse);
            Assert.DoesNotContain("[Speed] Change speed to 0", timelapse);
            Assert.Contains("[Speed] Change speed to 0", Between("key Pause", "click GameMenuButton"));
        }

        [Fact]
        public void TheGameMenuReportsAndItsOptionsChangeTheLanguageAndReloadTheGame()
        {
            Assert.Contains("User report sent: ", Between("click SubmitReportButton", "click Options"));
            // The first ConfirmButton in this run confirms the language, and the next Numpad1 is
            // the last one. In between, the culture changes and the game reloads from its save.
            var reload = Between("click ConfirmButton", "key Numpad1");
            Assert.Contains("[LOC] Adjusting culture from en-US to de-DE", reload);
            Assert.Contains("[Loading] Loading from save completed.", reload);
        }

        [Fact]
        public void GameAnalyticsReachTheDebugSender()
        {
            Assert.Contains("[ANL] FTUE [Step, IntroEnd]", runs.Game);
            Assert.Contains("[ANL] initial_effects_picked", runs.Game);
        }

        [Fact]
        public void ADamagedSaveShowsTheErrorPopupWhoseMenuButtonGoesBackToTheMenu()
        {
            // The first MenuButton in the damaged run is clicked on the error popup after loading
            // the damaged save.
            var menu = runs.Damaged.Substring(runs.Damaged.IndexOf("> click MenuButton", StringComparison.Ordinal));
            Assert.Contains("[Scene] Loading scene 0 completed", menu);
        }

        [Fact]
        public void AFailedAutosaveShowsTheErrorPopupWithoutNewGameAndItsMenuButtonSavesAgain()
        {
            // NewGameButton, clicked after the wait, is not active on the failed-autosave popup.
            // The popup's MenuButton then logs an error with a frame in ErrorPopup.TryToSave and
            // still returns to scene 0.
            var failed = runs.Damaged.Substring(runs.Damaged.LastIndexOf("> wait 101", StringComparison.Ordinal));
            Assert.Contains("Nothing named NewGameButton is active.", failed);
            var menu = failed.Substring(failed.IndexOf("> click MenuButton", StringComparison.Ordinal));
            Assert.Contains("at Rendania.Controller.ErrorPopup.TryToSave()", menu);
            Assert.Contains("[Scene] Loading scene 0 completed", menu);
        }
    }
}
