using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>A start of host/ that skips the tutorial in the options and embarks a regular game, then goes on with the lines.</summary>
    public abstract class RegularGameRun : IDisposable
    {
        public readonly string Folder = Directory.CreateTempSubdirectory("rendania-construction-").FullName;
        public readonly (int code, string output) Run;
        // the last save (the final game.save) and the one before it, which the game keeps as its backup
        public readonly JObject Saved, Backup;

        protected RegularGameRun(string[] options, params string[] lines)
        {
            Run = HostRun.Start(Folder, options.Concat(new[] { "click SkipTutorial", "click ConfirmButton", "click OptionsClose",
                "click NewGameButton", "click 1.86 0 0", "click ConfirmButton", "click ConfirmButton", "key Space" }).Concat(lines).Append("game.save").ToArray());
            Saved = JObject.Parse(File.ReadAllText(Path.Combine(Folder, "Save.save")));
            var backup = Path.Combine(Folder, "Save_Backup.save");
            Backup = File.Exists(backup) ? JObject.Parse(File.ReadAllText(backup)) : null;
        }

        // what the game printed after the last time the line was typed, up to the next line
        public string After(string line) => string.Join("\n", Run.output.Split('\n').Reverse().TakeWhile(l => l != "> " + line).Reverse().TakeWhile(l => !l.StartsWith("> ")));

        public IEnumerable<JToken> Buildings(string kind) => Saved["buildings"][kind];

        public void Dispose() => Directory.Delete(Folder, true);
    }

    /// <summary>
    /// The camp put on F1 in the options; a house placed, built and removed; a workshop built, then the woodcutters'
    /// button and the overlays (OverlaysTests).
    /// </summary>
    public class ConstructionRun : RegularGameRun
    {
        public ConstructionRun() : base(new[] { "click OptionsButton", "click KeyBindingsButton", "click BuildingDropdown", "click Item 1: Woodcutters' Camp" },
            "key F1", "click 9.5 0 9.5", "click 10.5 0 13.5", "click BuildingCategorySlot 2", "click BuildingSlot", "click 8.5 0 13.5", "wait 40",
            "key Delete", "click 9.5 0 14.5", "click ConfirmButton",
            "click BuildingCategorySlot 1", "click BuildingSlot 2", "click 14.5 0 13.5", "key Escape", "wait 30",
            "click WoodcuttersHUD right", "wait 1", "click WoodcuttersHUD middle", "click WoodcuttersHUD right", "wait 1", "click WoodcuttersHUD",
            "key H down", "show RecipesOverlaysManager", "key H up", "show WorkshopRecipesOverlay",
            "key Tab down", "show DepositIndicator", "key Tab up", "show DepositIndicator",
            "click RacesHUDSlot", "show WorkersOverlaysManager", "key Escape",
            "show YearCounter", "key F12", "show CalendarDisplay") { }
    }

    public class ConstructionTests : IClassFixture<ConstructionRun>
    {
        readonly ConstructionRun run;
        public ConstructionTests(ConstructionRun run) => this.run = run;

        [Fact]
        public void APlacedBuildingIsBuiltFromStorageAndIsRemovedOnceConfirmed()
        {
            Assert.True(run.Run.code == 0, run.Run.output);
            Assert.Matches(@"Delivered \[Wood:2\] to House \[\d+\] at \(8 13\) construction", run.After("wait 40"));
            Assert.Matches(@"House \[\d+\] at \(8 13\) construction finished", run.After("wait 40"));
            Assert.Contains("[POP] Show DecisionPopup", run.After("click 9.5 0 14.5"));
            Assert.Contains("Store [Wood:4] in main storage", run.After("click ConfirmButton"));
            Assert.Empty(run.Buildings("houses"));
        }

        [Fact]
        public void AShortcutStartsPlacingAndAnOccupiedFieldIsRefused()
        {
            Assert.Contains("Changing from IdleMode to ConstructionMode", run.After("key F1"));
            Assert.DoesNotContain("ConstructionCompleted", run.After("click 9.5 0 9.5"));
            Assert.Contains("ConstructionCompleted", run.After("click 10.5 0 13.5"));
            var camp = run.Buildings("camps").Single();
            Assert.Equal((10, 13, true), ((int)camp["field"]["x"], (int)camp["field"]["y"], (bool)camp["finished"]));
        }
    }

    /// <summary>
    /// Rainpunk granted, every other kind placed in a regular game, its worker assigned from its panel, the workshop's
    /// engine unlocked and raised, trees marked.
    /// </summary>
    public class BuildingKindsRun : RegularGameRun
    {
        // a category's slots follow its models' order: spring pump, rain collector, workshop, farm, its fields, gatherer hut,
        // mine; house; institution; road, decoration
        static readonly (int category, int slot, string[] fields)[] Kinds =
        {
            (1, 7, new[] { "8 15" }), (1, 8, new[] { "8 8" }), (1, 2, new[] { "8 13" }), (1, 3, new[] { "14 13" }), (1, 4, new[] { "13 15", "14 15" }),
            (1, 5, new[] { "12 11" }), (1, 6, new[] { "14 11" }), (2, 1, new[] { "10 13" }), (3, 1, new[] { "12 8" }), (4, 1, new[] { "8 12" }), (4, 2, new[] { "9 12" }),
        };

        static string Field(string xy) => "click " + string.Join(" 0 ", xy.Split(' ').Select(n => n + ".5"));

        public BuildingKindsRun() : base(new[] { "meta.grantReward RainpunkReward", "click OptionsButton" }, Lines()) { }

        static string[] Lines() => new[] { "goods.add Wood 60", "goods.add Planks 2" }
            .Concat(Kinds.SelectMany(k => new[] { "click BuildingCategorySlot " + k.category, "click BuildingSlot " + k.slot }.Concat(k.fields.Select(Field)).Append("key Escape")))
            .Concat(new[] { "click MarkTreesSlot", "click 16.5 0 12.5", "key Escape", "wait 90", "game.save" })
            .Concat(new[] { "8 15", "8 8", "14 13", "12 11", "14 11", "12 8", "8 13" }.SelectMany(f => new[] { Field(f), "click BuildingWorkerSlot", "click RacesMenuSlot" }))
            .Concat(new[] { "click RainpunkTab", "click UnlockButton", "click PressureButton", "wait 60", Field("8 15"), "show ExtractorPanel" }).ToArray();
    }

    public class BuildingKindsTests : IClassFixture<BuildingKindsRun>
    {
        readonly BuildingKindsRun run;
        public BuildingKindsTests(BuildingKindsRun run) => this.run = run;

        [Fact]
        public void EachKindIsBuiltAndWorks()
        {
            Assert.True(run.Run.code == 0, run.Run.output);
            var kinds = new[] { "extractors", "rainCatchers", "workshops", "farms", "farmfields", "gathererHuts", "mines", "houses", "institutions", "roads", "decorations" };
            Assert.All(kinds, k => Assert.True(run.Buildings(k).Any() && run.Buildings(k).All(b => (bool)b["finished"]), k));
            // the house takes villagers and the hub rises while the hearth burns, which it does at one of the last two saves
            Assert.Contains(new[] { run.Backup, run.Saved }, s => s["buildings"]["houses"][0]["residents"].HasValues && (int)s["buildings"]["hearths"][0]["hubIndex"] == 0);
            Assert.Contains(run.Buildings("farmfields"), f => (bool)f["isPlowed"] || f["production"].HasValues);
            Assert.Contains("Store [Clay:", run.Run.output);
            Assert.True((int)run.Saved["world"]["resourcesDeposits"][0]["Value"]["chargesLeft"] < 6);
            Assert.Contains("InstitutionEffect", run.Saved["buildingsEffects"]["activeInstitutionsEffects"].Values<string>());
            Assert.All(new[] { "Extractor", "RainCatcher" }, b => Assert.Matches(@"left " + b + @" .*\nStore \[ClearWater:", run.Run.output));
            // the spring pump, which has no recipe, takes its model's 10 seconds a charge, as fast as a recipe without tags
            Assert.Contains("| 00:10 |", run.After("show ExtractorPanel"));
            var workshop = run.Buildings("workshops").Single();
            Assert.Equal((true, 1, 1), ((bool)workshop["rainpunkUnlocked"], (int)workshop["engines"][0]["level"], workshop["carts"].Count()));
            Assert.Contains(run.Saved["world"]["naturalResources"], r => (int)r["Key"]["x"] == 16 && (int)r["Key"]["y"] == 12 && (bool)r["Value"]["isMarked"]);
        }
    }
}
