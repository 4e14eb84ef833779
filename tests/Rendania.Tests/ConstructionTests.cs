using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>One start of host/: the camp put on F1 in the options and the tutorial skipped, then a regular game where buildings are placed, built and removed.</summary>
    public class ConstructionRun : IDisposable
    {
        public readonly string Folder = Directory.CreateTempSubdirectory("rendania-construction-").FullName;
        public readonly (int code, string output) Run;
        public readonly JObject Saved;

        public ConstructionRun()
        {
            Run = HostRun.Start(Folder, "click OptionsButton", "click KeyBindingsButton", "click BuildingDropdown",
                "click Item 1: Woodcutters' Camp", "click SkipTutorial", "click ConfirmButton", "click OptionsClose", "click NewGameButton",
                "click 1.86 0 0", "click ConfirmButton", "key Space", "key F1", "click Field(Clone) 9 9", "click Field(Clone) 14 13",
                "click BuildingCategorySlot 2", "click BuildingSlot", "click Field(Clone) 8 13", "wait 40",
                "key Delete", "click House(Clone) 8 13", "click ConfirmButton", "game.save");
            Saved = JObject.Parse(File.ReadAllText(Path.Combine(Folder, "Save.save")));
        }

        // what the game printed after the typed line (its last time), up to the next
        public string After(string line) => string.Join("\n", Run.output.Split('\n').Reverse().TakeWhile(l => l != "> " + line).Reverse().TakeWhile(l => !l.StartsWith("> ")));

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
            Assert.Matches(@"House \[\d+\] at \(8 13\) construction finished", run.After("wait 40"));
            Assert.Matches(@"Delivered \[Wood:2\] to House \[\d+\] at \(8 13\) construction", run.After("wait 40"));
            Assert.Contains("[POP] Show DecisionPopup", run.After("click House(Clone) 8 13"));
            Assert.Contains("Store [Wood:4] in main storage", run.After("click ConfirmButton"));
            var camps = run.Saved["buildings"]["camps"];
            Assert.Equal((14, 13, true), ((int)camps[0]["field"]["x"], (int)camps[0]["field"]["y"], (bool)camps[0]["finished"]));
            Assert.Empty(run.Saved["buildings"]["houses"]);
        }

        [Fact]
        public void AShortcutStartsPlacingAndAnOccupiedFieldIsRefused()
        {
            Assert.Contains("Changing from IdleMode to ConstructionMode", run.After("key F1"));
            Assert.DoesNotContain("ConstructionCompleted", run.After("click Field(Clone) 9 9"));
            Assert.Contains("ConstructionCompleted", run.After("click Field(Clone) 14 13"));
            Assert.Single(run.Saved["buildings"]["camps"]);
        }
    }
}

namespace Rendania.Tests
{
    using Rendania.Buildings;
    using Rendania.Controller;
    using Rendania.Tutorial.Model;

    /// <summary>
    /// The other building kinds in a regular game (the tutorials behind, rainpunk granted), embarked and typed in process
    /// on the shared game; their workers and the engine's level are set as the buildings' panels would set them.
    /// </summary>
    [Collection("Game")]
    public class BuildingKindsTests
    {
        public BuildingKindsTests(GameFixture game) => TheWorldMap.Ensure();

        static void Play(params string[] lines)
        {
            foreach (var line in lines) Host.Program.Play(line);
        }

        static string[] Place(int category, int slot, params string[] fields)
            => new[] { "click BuildingCategorySlot " + category, "click BuildingSlot " + slot }.Concat(fields.Select(f => "click Field(Clone) " + f)).Append("key Escape").ToArray();

        [Fact]
        public void EachKindIsBuiltAndWorks()
        {
            var meta = MetaController.Instance.MetaServices;
            var phase = meta.TutorialService.Phase.Value;
            meta.TutorialService.ResetTo(TutorialPhase.WorldEnd);
            try
            {
                Play("meta.grantReward RainpunkReward");
                var map = World.Map;
                var field = map.FieldsMap.Values.First(f => f.Biome == World.Settings.defaultBiome && map.CanBePicked(f));
                field.name = "PickedField";
                Play("click PickedField", "click ConfirmButton", "key Space", "goods.add Wood 60", "goods.add Planks 2");
                Play(Place(1, 7, "8 15").Concat(Place(1, 8, "12 10")).Concat(Place(1, 2, "8 12")).Concat(Place(1, 3, "12 8"))
                    .Concat(Place(1, 4, "11 8", "10 8")).Concat(Place(1, 5, "10 14")).Concat(Place(1, 6, "14 8"))
                    .Concat(Place(2, 1, "14 11")).Concat(Place(3, 1, "14 13")).Concat(Place(4, 1, "11 12")).Concat(Place(4, 2, "13 12")).ToArray());
                Play("click MarkTreesSlot", "click Tree(Clone) 16 12", "key Escape", "wait 90");
                var s = GameController.Instance.GameServices;
                Assert.Equal(14, s.BuildingsService.Buildings.Values.Count(b => b.BuildingState.finished));
                var idle = new System.Collections.Generic.Queue<Characters.Villagers.Villager>(s.VillagersService.Villagers.Values.Where(v => v.state.profession == "Villager"));
                foreach (var b in s.BuildingsService.Buildings.Values.OfType<ProductionBuilding>().Where(b => b.BuildingModel.Name != "MainHearth"))
                    for (int w = 0; w < b.Workplaces.Length; w++) s.VillagersService.SetProfession(idle.Dequeue(), b.Profession, b, w, false);
                var workshop = s.BuildingsService.Workshops.Values.Single();
                workshop.state.engines[0].requestedLevel = 1;
                Play("wait 60");
                Assert.True(s.RoadsService.HasRoad(new UnityEngine.Vector2Int(11, 12)));
                Assert.NotEmpty(s.BuildingsService.Houses.Values.Single().state.residents);
                Assert.Equal(0, s.BuildingsService.Hearths.Values.Single().state.hubIndex);
                Assert.Contains(s.BuildingsService.Farmfields.Values, f => f.IsPlowed() || f.IsSeeded());
                Assert.True(s.StorageService.Main.GetAmount("Clay") > 0);
                Assert.True(s.DepositsService.Deposits.Values.Single().State.chargesLeft < 6);
                Assert.Contains("InstitutionEffect", s.StateService.BuildingsEffects.activeInstitutionsEffects);
                Assert.True(s.StorageService.Main.GetAmount("ClearWater") > 0);
                Assert.Equal((1, 1), (workshop.state.engines[0].level, workshop.state.carts.Count));
                Assert.True(s.ResourcesService.NaturalResources[new UnityEngine.Vector2Int(16, 12)].State.isMarked);
            }
            finally
            {
                meta.MetaStateService.Gameplay.hasActiveGame = false;
                meta.TutorialService.ResetTo(phase);
                TheWorldMap.Ensure();
            }
        }
    }
}
