/*
 * Runs the game host twice on one temporary folder, driving each start with scripted clicks, typed
 * text and keys, and keeps what it writes. The first start types a profile name. The second
 * empties that field and searches the custom game's modifiers, so it depends on the Profiles.save
 * the first start left behind. TypingRuns does the starts once per test class and deletes the
 * folder when disposed; the TypingTests facts only read its results.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>
    /// Two starts on one folder. The first types a new name into the profile's name field and quits; the second empties
    /// the field, then (the tutorial skipped) searches the custom game's modifiers for "heavy", picks the one shown and
    /// saves the layout.
    /// </summary>
    public class TypingRuns : IDisposable
    {
        public readonly string Folder = Directory.CreateTempSubdirectory("rendania-typing-").FullName;
        /// <summary>
        /// Exit code and console output of each start; the facts pass the output as the failure
        /// message when the code is not 0.
        /// </summary>
        public readonly (int code, string output) First, Second;
        public readonly JToken Renamed, Emptied;

        public TypingRuns()
        {
            First = HostRun.Start(Folder, "click ProfilesPanel", "click Name", "type Hero", "key Enter", "click ProfilesClose", "click QuitAppButton");
            // Read before the second start rewrites Profiles.save, so Renamed keeps the first
            // start's state.
            Renamed = Read("Profiles.save");
            // After the search for "heavy", "click ModifierToggle 2" is expected to find nothing
            // active, as a fact below checks, and the plain "click ModifierToggle" then picks the
            // one toggle shown.
            Second = HostRun.Start(Folder, "click ProfilesPanel", "click Name", "key Backspace", "key Enter", "click ProfilesClose",
                "click OptionsButton", "click SkipTutorial", "click ConfirmButton", "click OptionsClose", "click NewGameButton",
                "click CustomGamePopupButton", "click ModifiersQuery", "type heavy", "key Enter", "click ModifierToggle 2", "click ModifierToggle",
                "click CustomSaveButton", "click LayoutButton", "click QuitWorldButton", "click QuitAppButton");
            Emptied = Read("Profiles.save");
        }

        /// <summary>
        /// Parses any save file in the shared folder, both here and from the facts after both
        /// starts.
        /// </summary>
        public JToken Read(string file) => JToken.Parse(File.ReadAllText(Path.Combine(Folder, file)));

        public void Dispose() => Directory.Delete(Folder, true);
    }

    public class TypingTests : IClassFixture<TypingRuns>
    {
        readonly TypingRuns runs;
        public TypingTests(TypingRuns runs) => this.runs = runs;

        [Fact]
        public void AProfileNameTypedIntoItsFieldIsKept()
        {
            Assert.True(runs.First.code == 0, runs.First.output);
            Assert.Equal("Hero", (string)runs.Renamed[0]["name"]);
        }

        [Fact]
        public void AnEmptiedProfileNamePutsTheOldOneBack()
        {
            Assert.True(runs.Second.code == 0, runs.Second.output);
            // Backspace empties the field, yet the saved name is still the first start's "Hero",
            // so an empty name is not stored.
            Assert.Equal("Hero", (string)runs.Emptied[0]["name"]);
        }

        [Fact]
        public void ASearchOfTheCustomGamesModifiersShowsOnlyTheMatchingOne()
        {
            // The host's reply to a click on a second toggle shows the search left only one shown.
            Assert.Contains("Nothing named ModifierToggle 2 is active.", runs.Second.output);
            var layout = runs.Read("CustomGamesLayout.save")["layouts"][0];
            Assert.Equal(new[] { "ChallengeHeavySteps" }, layout["modifiers"].Values<string>());
        }
    }
}
