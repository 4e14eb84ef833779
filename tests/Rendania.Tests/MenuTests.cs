/*
 * Drives the main menu through separate host starts, each on its own temporary folder. Each test
 * then reads the console output and the files left behind. MenuRun covers news, roadmap, picking a
 * new profile and voting. UpdatesRuns starts twice on one folder to see the updates popup first by
 * itself and then only on its button. OptionsRuns changes options, a key binding and the
 * narrator's hand, then the language in a second start. It reads PlayerPrefs.json after each
 * start, and the second start depends on the first one's saved prefs.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>One start through the main menu's news, roadmap, profiles and vote (the bucket stand-in answers).</summary>
    public class MenuRun : IDisposable
    {
        public readonly string Folder = Directory.CreateTempSubdirectory("rendania-menu-").FullName;
        public readonly (int code, string output) Run;

        public MenuRun() => Run = HostRun.Start(Folder,
            "click MenuNewsSlot", "click NewsLink", "click RoadmapButton", "click RoadmapSlot", "click RoadmapConfirm",
            "click ProfilesPanel", "click ProfileSlot2", "click Pick", "wait 1",
            "click VotingPanel", "wait 1", "click Vote", "click ConfirmButton", "click QuitAppButton");

        /// <summary>
        /// The path segments are joined after the run's folder, so Read(id, "MetaSave.save")
        /// reaches a profile's own save.
        /// </summary>
        public JToken Read(params string[] path) => JToken.Parse(File.ReadAllText(Path.Combine(new[] { Folder }.Concat(path).ToArray())));

        public void Dispose() => Directory.Delete(Folder, true);
    }

    public class MenuTests : IClassFixture<MenuRun>
    {
        readonly MenuRun run;
        public MenuTests(MenuRun run) => this.run = run;

        [Fact]
        public void NewsAndRoadmapShowTheShippedEntries()
        {
            var output = run.Run.output;
            Assert.True(run.Run.code == 0, output);
            // The host prints "Nothing named X" when a click finds no object. This is absent for
            // the news slot and present for the inactive NewsLink.
            Assert.DoesNotContain("Nothing named MenuNewsSlot", output);
            Assert.Contains("Nothing named NewsLink is active.", output);
            Assert.Contains("[POP] Show RoadmapPopup", output);
            // No such message for RoadmapSlot means the slot was found and clicked.
            Assert.DoesNotContain("Nothing named RoadmapSlot", output);
        }

        [Fact]
        public void ANewProfileIsPickedAndItsVoteIsDownloadedAndCounted()
        {
            var profiles = (JArray)run.Read("Profiles.save");
            // The profile with the greatest lastPickTime is the one picked last: the new "#2"
            // beside the first profile.
            var picked = profiles.OrderBy(p => (long)p["lastPickTime"]).Last();
            Assert.Equal(2, profiles.Count);
            Assert.Equal("#2", (string)picked["name"]);
            // Both files come from the voting bucket with status 200. The vote is then recorded in
            // the picked profile's own meta save.
            Assert.Contains("[Voting bucket] GET /VotingData.json 200", run.Run.output);
            Assert.Contains("[Voting bucket] GET /rivers.png 200", run.Run.output);
            Assert.Contains("[POP] Hide VotingPopup", run.Run.output);
            Assert.Equal(new[] { "vote1" }, run.Read((string)picked["id"], "MetaSave.save")["marketing"]["completedVotes"].Values<string>());
        }
    }

    /// <summary>Two starts on one folder: a new player's updates, shown by themselves, then on the news panel's button.</summary>
    public class UpdatesRuns : IDisposable
    {
        public readonly string Folder = Directory.CreateTempSubdirectory("rendania-updates-").FullName;
        public readonly string First, Again;

        public UpdatesRuns()
        {
            // The first start closes the popup that opened by itself. The second start only sees
            // it after UpdatesButton.
            First = HostRun.Start(Folder, "wait 2", "click UpdatesClose", "click QuitAppButton").output;
            Again = HostRun.Start(Folder, "wait 2", "click UpdatesButton", "click UpdatesClose").output;
        }

        public void Dispose() => Directory.Delete(Folder, true);
    }

    public class UpdatesTests : IClassFixture<UpdatesRuns>
    {
        readonly UpdatesRuns runs;
        public UpdatesTests(UpdatesRuns runs) => this.runs = runs;

        [Fact]
        public void UpdatesShowByThemselvesUntilSeenThenOnlyOnTheButtonAndClose()
        {
            var shown = runs.First.IndexOf("[POP] Show UpdatesPopup", StringComparison.Ordinal);
            // shown > 0 puts the popup after the start of the output and before the close was
            // typed.
            Assert.True(shown > 0 && shown < runs.First.IndexOf("> click UpdatesClose", StringComparison.Ordinal), runs.First);
            shown = runs.Again.IndexOf("[POP] Show UpdatesPopup", StringComparison.Ordinal);
            Assert.True(shown > runs.Again.IndexOf("> click UpdatesButton", StringComparison.Ordinal), runs.Again);
            Assert.Contains("[POP] Hide UpdatesPopup", runs.Again);
        }
    }

    /// <summary>Two starts on one folder: options and a key rebound from the menu and the world map (and the narrator's hand,
    /// picked before, changed in its options), then the language.</summary>
    public class OptionsRuns : IDisposable
    {
        public readonly string Folder = Directory.CreateTempSubdirectory("rendania-options-").FullName;
        public readonly (int code, string output) First, Second;
        public readonly JObject FirstPrefs, SecondPrefs;

        public OptionsRuns()
        {
            // Skipping the tutorial before NewGameButton leads to the world map, where the world
            // menu's options change edge scrolling and the hand. "narration.hand" with no argument
            // prints the hand afterwards.
            First = HostRun.Start(Folder,
                "click OptionsButton", "click masterVolumeSlider 0.25", "click worldMapGridToggle", "click KeyBindingsButton", "click KeyBindingSlot", "key S", "wait 1",
                "click OptionsClose", "click OptionsButton", "click SkipTutorial", "click ConfirmButton", "click OptionsClose",
                "click NewGameButton", "narration.hand 0", "click WorldMenuButton", "click WorldOptions", "click cameraEdgeScrollingToggle",
                "click GenderPickSlot 2", "click OptionsClose", "click WorldMenuClose", "narration.hand");
            FirstPrefs = Prefs();
            Second = HostRun.Start(Folder, "click OptionsButton", "click languageDropdown", "click Item 1: Deutsch", "click ConfirmButton", "wait 1");
            SecondPrefs = Prefs();
        }

        // PlayerPrefs.json: the client prefs (a JSON string) with the key binding overrides beside them
        JObject Prefs()
        {
            // ClientPrefs and InputConfig are both JSON strings inside the file, so each is parsed
            // again. The binding overrides are placed under "bindings" so one object holds both.
            var stored = JObject.Parse(File.ReadAllText(Path.Combine(Folder, "PlayerPrefs.json")));
            var prefs = JObject.Parse((string)stored["ClientPrefs"]);
            prefs["bindings"] = JObject.Parse((string)stored["InputConfig"])["bindings"];
            return prefs;
        }

        public void Dispose() => Directory.Delete(Folder, true);
    }

    public class OptionsTests : IClassFixture<OptionsRuns>
    {
        readonly OptionsRuns runs;
        public OptionsTests(OptionsRuns runs) => this.runs = runs;

        /// <summary>
        /// Returns the override path for the "Default/" action, or null when it has none. It throws
        /// if there are two.
        /// </summary>
        static string Binding(JObject prefs, string action)
            => prefs["bindings"].Where(b => (string)b["action"] == "Default/" + action).Select(b => (string)b["path"]).SingleOrDefault();

        [Fact]
        public void OptionsAndAReboundKeyAreSavedOnCloseAndReadBackByTheNextStart()
        {
            Assert.True(runs.First.code == 0, runs.First.output);
            Assert.Contains("[POP] Show WorldMenuPopup", runs.First.output);
            // SecondPrefs is written by the second start, which changes only the language. These
            // values still being there shows the second start read them back.
            foreach (var prefs in new[] { runs.FirstPrefs, runs.SecondPrefs })
            {
                Assert.Equal(0.5f, (float)prefs["masterVolume"]);
                Assert.True((bool)prefs["worldMapGrid"]);
                Assert.False((bool)prefs["cameraEdgeScrolling"]);
                Assert.Equal("<Keyboard>/s", Binding(prefs, "CameraForward"));
            }
        }

        [Fact]
        public void AKeyInUseIsTakenAndTheOtherActionKeepsIt()
        {
            // After S is pressed for CameraForward, CameraForward's override is S and
            // CameraBackward has no override entry.
            Assert.Equal("<Keyboard>/s", Binding(runs.FirstPrefs, "CameraForward"));
            Assert.Null(Binding(runs.FirstPrefs, "CameraBackward"));
        }

        [Fact]
        public void TheHandPickedInTheOptionsIsTheNarrators()
        {
            Assert.DoesNotContain("Nothing named", runs.First.output);
            // The output line right after the echoed "> narration.hand" must be "1", changed from
            // the 0 set before the options.
            Assert.Equal("1", runs.First.output.Split('\n').SkipWhile(l => l != "> narration.hand").Skip(1).First());
        }

        [Fact]
        public void ASecondLanguageLoadsItsTextsAndReloadsTheMenu()
        {
            var output = runs.Second.output;
            Assert.Equal("de", (string)runs.SecondPrefs["language"]);
            // The culture change must come after the confirm click, and scene 0 must load after
            // the change.
            var changed = output.IndexOf("[LOC] Adjusting culture from en-US to de-DE", StringComparison.Ordinal);
            Assert.True(changed > output.IndexOf("> click ConfirmButton", StringComparison.Ordinal), output);
            Assert.Contains("[Scene] Loading scene 0 completed", output.Substring(changed));
        }
    }
}
