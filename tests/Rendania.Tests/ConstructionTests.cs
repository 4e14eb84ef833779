using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>One start of host/: the camp put on F1 in the options, then a tutorial game where buildings are placed, built and removed.</summary>
    public class ConstructionRun : IDisposable
    {
        public readonly string Folder = Directory.CreateTempSubdirectory("rendania-construction-").FullName;
        public readonly (int code, string output) Run;
        public readonly JObject Saved;

        public ConstructionRun()
        {
            Run = HostRun.Start(Folder, "click OptionsButton", "click KeyBindingsButton", "click BuildingDropdown",
                "click Item 1: Woodcutters' Camp", "click OptionsClose", "click NewGameButton", "key Escape", "key Space",
                "key F1", "click Field(Clone) 9 9", "click Field(Clone) 13 9",
                "click BuildingCategorySlot 2", "click BuildingSlot", "click Field(Clone) 8 13", "wait 40",
                "key Delete", "click House(Clone) 8 13", "click ConfirmButton", "game.save");
            Saved = JObject.Parse(File.ReadAllText(Path.Combine(Folder, "Save.save")));
        }

        // what the game printed after the typed line, up to the next
        public string After(string line) => string.Join("\n", Run.output.Split('\n').SkipWhile(l => l != "> " + line).Skip(1).TakeWhile(l => !l.StartsWith("> ")));

        public void Dispose() => Directory.Delete(Folder, true);
    }

    public class ConstructionTests : IClassFixture<ConstructionRun>
    {
        readonly ConstructionRun run;
        public ConstructionTests(ConstructionRun run) => this.run = run;

        [Fact]
        public void APlacedBuildingIsBuiltFromStorageAndIsRemovedOnceConfirmed()
        {
            Assert.True(run.Run.code == 0, run.Run.output);
            Assert.Contains("House [7] at (8 13) construction finished", run.After("wait 40"));
            Assert.Contains("Delivered [Wood:2] to House [7] at (8 13) construction", run.After("wait 40"));
            Assert.Contains("[POP] Show DecisionPopup", run.After("click House(Clone) 8 13"));
            Assert.Contains("Store [Wood:4] in main storage", run.After("click ConfirmButton"));
            var camps = run.Saved["buildings"]["camps"];
            Assert.Equal((13, 9, true), ((int)camps[0]["field"]["x"], (int)camps[0]["field"]["y"], (bool)camps[0]["finished"]));
            Assert.Empty(run.Saved["buildings"]["houses"]);
        }

        [Fact]
        public void AShortcutStartsPlacingAndAnOccupiedFieldIsRefused()
        {
            Assert.Contains("Changing from IdleMode to ConstructionMode", run.After("key F1"));
            Assert.DoesNotContain("ConstructionCompleted", run.After("click Field(Clone) 9 9"));
            Assert.Contains("ConstructionCompleted", run.After("click Field(Clone) 13 9"));
            Assert.Single(run.Saved["buildings"]["camps"]);
        }
    }
}
