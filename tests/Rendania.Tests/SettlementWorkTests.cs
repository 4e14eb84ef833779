using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>
    /// One start of host/: the tutorial skipped, a regular game at speed 3 where a workshop is built, the goods taken away
    /// and a crafter assigned from its panel; planks and wood are added back with the recipe's limit raised to 1 (reached),
    /// then the limit is lifted; then the game is paused from the HUD.
    /// </summary>
    public class SettlementWorkRun : IDisposable
    {
        public readonly string Folder = Directory.CreateTempSubdirectory("rendania-work-").FullName;
        public readonly (int code, string output) Run;
        public readonly JObject Saved;

        public SettlementWorkRun()
        {
            Run = HostRun.Start(Folder, "click OptionsButton", "click SkipTutorial", "click ConfirmButton", "click OptionsClose",
                "click NewGameButton", "click 1.86 0 0", "click ConfirmButton", "click ConfirmButton", "key 4", "key Minus", "key Equals",
                "click BuildingCategorySlot 1", "click BuildingSlot 2", "click 8.5 0 13.5", "wait 20",
                "goods.removeAllGoods", "goods.add Berries 20",
                "click 9 0 14", "click BuildingWorkerSlot", "click RacesMenuSlot", "wait 20",
                "goods.add Planks 3", "click PlusButton", "goods.add Wood 30", "wait 21", "click MinusButton",
                "wait 30", "goods.get Planks", "click TimeScaleSlot0", "wait 20", "game.save");
            Saved = JObject.Parse(File.ReadAllText(Path.Combine(Folder, "Save.save")));
        }

        // what the game printed after the nth typing of that line, up to the next line
        public string After(string line, int nth = 0) =>
            Run.output.Split("\n> ").Where(b => b.StartsWith(line + "\n")).Skip(nth).FirstOrDefault()?.Substring(line.Length) ?? "";

        public void Dispose() => Directory.Delete(Folder, true);
    }

    public class SettlementWorkTests : IClassFixture<SettlementWorkRun>
    {
        readonly SettlementWorkRun run;
        public SettlementWorkTests(SettlementWorkRun run) => this.run = run;

        [Fact]
        public void AVillagerAssignedFromTheWorkshopPanelWorksThere()
        {
            Assert.True(run.Run.code == 0, run.Run.output);
            var crafter = run.Saved["actors"]["villagers"].Single(v => (string)v["profession"] == "Crafter");
            Assert.Contains((int)crafter["id"], run.Saved["buildings"]["workshops"][0]["workers"].Select(w => (int)w));
            Assert.Contains($"[{crafter["id"]}] WorkshopWorker Human entered Workshop", run.After("wait 30"));
        }

        [Fact]
        public void ARecipesGoodsReachTheStorageAndTheConsoleReadsThem()
        {
            Assert.Contains("Store [Planks:2] in main storage", run.After("wait 30"));
            Assert.True(int.Parse(run.After("goods.get Planks").Trim().Split("\n")[0]) >= 2);
        }

        [Fact]
        public void ARecipeWithoutItsInputsDoesNotProduce()
        {
            Assert.DoesNotContain("Planks", run.After("click RacesMenuSlot") + run.After("wait 20", 1));
        }

        [Fact]
        public void ARecipeAtItsLimitIsNotCraftedUntilTheLimitIsLifted()
        {
            Assert.DoesNotContain("entered Workshop", run.After("wait 21"));
            Assert.Contains("Store [Planks:2]", run.After("wait 30"));
            Assert.Equal(0, (int)run.Saved["buildings"]["workshops"][0]["recipes"][0]["limit"]);
        }

        [Fact]
        public void PauseFromTheHUDStopsTheGameClock()
        {
            Assert.Contains("[Speed] Change speed to 3", run.After("key 4"));
            Assert.Contains("[Speed] Change speed to 2", run.After("key Minus"));
            Assert.Contains("[Speed] Change speed to 3", run.After("key Equals"));
            Assert.Contains("[Speed] Change speed to 0", run.After("click TimeScaleSlot0"));
            Assert.InRange((float)run.Saved["engine"]["time"], 3 * 90f, 3 * 98f);
        }
    }

    /// <summary>
    /// A regular game whose firekeeper is unassigned, the alert that follows clicked (it opens the hearth) and one assigned
    /// again; then the information views are opened: the recipes (P), the trends, the races (their highlight mode), the
    /// game menu (it holds time: a speed key is refused), its wiki and goals (unlocked beforehand). Then at speed 3 with
    /// berries in store: a camp is built and its woodcutter assigned; the villagers eat at the hearth that the firekeeper
    /// fuels; then the berries are prohibited from the consumption popup, the woodcutter is unassigned, and hunger runs
    /// its course (the autosave at 300 s of game time is kept as the backup).
    /// </summary>
    public class HearthRun : RegularGameRun
    {
        public HearthRun() : base(new[] { "meta.grantReward ConsumptionControl", "meta.grantReward GoalsUnlock", "click OptionsButton" },
            "click 12.5 0 13.5", "click BuildingWorkerSlot", "click RemovalButton", "key Escape", "wait 2", "click MonitorsHUDSlot",
            "click BuildingWorkerSlot", "click RacesMenuSlot", "key Escape",
            "key P", "click HideButton", "click TrendsPopupButton", "click HideButton", "click RacesHUDSlot", "key Escape",
            "click GameMenuButton", "key 3", "click Wiki", "click WikiCategoryButton", "click CloseButton", "click Goals", "click HideButton",
            "click Close",
            "click BuildingCategorySlot 1", "click BuildingSlot 1", "click 10.5 0 13.5", "key 4", "goods.add Berries 100", "wait 10",
            "click 10.5 0 13.5", "click BuildingWorkerSlot", "click RacesMenuSlot", "key Escape", "wait 40",
            "click ConsumptionPopupButton", "click Toggle", "click HideButton", "wait 45",
            "click 10.5 0 13.5", "click BuildingWorkerSlot", "click RemovalButton", "key Escape", "wait 100") { }
    }

    public class HearthTests : IClassFixture<HearthRun>
    {
        readonly HearthRun run;
        public HearthTests(HearthRun run) => this.run = run;

        [Fact]
        public void AnAlertTellsOfTheMissingFirekeeperAndOpensTheHearth()
        {
            Assert.DoesNotContain("Nothing named MonitorsHUDSlot", run.After("click MonitorsHUDSlot"));
            Assert.Contains("HearthPanel (Rendania.Buildings.UI.HearthPanel) reuesting", run.After("click MonitorsHUDSlot"));
            Assert.Contains("will change to Firekeeper", run.Run.output.Substring(run.Run.output.IndexOf("> click MonitorsHUDSlot")));
        }

        [Fact]
        public void TheInformationViewsOpenAndTheGameMenuHoldsTime()
        {
            Assert.Contains("[POP] Show RecipesPopup", run.After("key P"));
            Assert.Contains("[POP] Show TrendsPopup", run.After("click TrendsPopupButton"));
            Assert.Contains("Changing from IdleMode to RaceMode", run.After("click RacesHUDSlot"));
            Assert.Contains("[Speed] Change speed to 0", run.After("click GameMenuButton"));
            Assert.DoesNotContain("[Speed]", run.After("key 3"));
            Assert.Contains("[POP] Show WikiPopup", run.After("click Wiki"));
            Assert.Contains("[POP] Show GoalsPopup", run.After("click Goals"));
            Assert.DoesNotContain("[Speed]", run.After("click Close"));
        }

        [Fact]
        public void TheFirekeeperFuelsTheHearthWhereTheVillagersEatAndACampsWoodcutterBringsWood()
        {
            Assert.True(run.Run.code == 0, run.Run.output);
            Assert.Matches(@"MainHearth \[\d+\] at \(12 13\) will add \[Wood:\d\] to the fire", run.After("wait 40"));
            Assert.Contains("Take [Berries:1]", run.After("wait 40"));
            Assert.Contains("will change to Woodcutter", run.After("click RacesMenuSlot"));
            Assert.Contains("Store [Wood:", run.After("wait 10") + run.After("wait 40"));
        }

        [Fact]
        public void AWorkerUnassignedFromThePanelIsAVillagerAgain()
        {
            Assert.Contains("will change to Villager", run.After("click RemovalButton"));
            Assert.DoesNotContain(run.Backup["actors"]["villagers"], v => (string)v["profession"] == "Woodcutter");
        }

        [Fact]
        public void AProhibitedFoodIsLeftAndLowersResolveAndHungerKills()
        {
            Assert.False((bool)run.Saved["actors"]["consumptionPermits"]["Human"]["Berries"]);
            Assert.DoesNotContain("Take [Berries", run.After("wait 100"));
            Assert.NotEmpty(run.Backup["actors"]["villagers"]);
            Assert.All(run.Backup["actors"]["villagers"], v => Assert.True((int)v["resolveEffects"]["Prohibited"]["Resolve"] < 0 && v["resolveEffects"]["BerriesEffect"] == null));
            // with no one left the race's resolve is back at its base
            Assert.True((float)run.Backup["actors"]["targetRacesResolve"]["Human"] < (float)run.Saved["actors"]["targetRacesResolve"]["Human"]);
            Assert.Contains("will die. Reason: Villagers_DeathReason_Hunger", run.After("wait 100"));
        }

        [Fact]
        public void TheLastVillagerGoneLosesTheGame()
        {
            Assert.Empty(run.Saved["actors"]["villagers"]);
            var output = run.After("wait 100");
            var lost = output.IndexOf("game_finished [result, lost]");
            Assert.True(lost > output.LastIndexOf("will die.") && output.IndexOf("[POP] Show GameResultPopup", lost) > lost, output);
        }
    }

    /// <summary>
    /// A regular game whose hearth burns herbs with its toggle to stop the sacrifice after the storm on; saved in the
    /// storm and again once the drizzle has come.
    /// </summary>
    public class SacrificeRun : RegularGameRun
    {
        public SacrificeRun() : base(new[] { "click OptionsButton" }, "goods.add Herbs 50", "click 12.5 0 13.5", "click PositiveButton",
            "click StopAfterStormToggle", "key Escape", "wait 130", "game.save", "wait 30") { }
    }

    public class SacrificeTests : IClassFixture<SacrificeRun>
    {
        readonly SacrificeRun run;
        public SacrificeTests(SacrificeRun run) => this.run = run;

        [Fact]
        public void ASacrificeSetToStopAfterTheStormBurnsThroughItAndStopsOnceItEnds()
        {
            Assert.True(run.Run.code == 0, run.Run.output);
            Assert.Equal(2, (int)run.Backup["gameplay"]["season"]);
            Assert.True(run.Backup["buildings"]["hearths"][0]["activeSacrificeRecipes"][0].HasValues, run.Run.output);
            Assert.Equal(0, (int)run.Saved["gameplay"]["season"]);
            Assert.False(run.Saved["buildings"]["hearths"][0]["activeSacrificeRecipes"][0].HasValues);
        }
    }

    /// <summary>
    /// A regular game whose picked order is completed from its slot in the orders popup; the goods row's picked category
    /// clicked shut and open again once the popup is hidden; the main storage's panel opened, a good tracked from it, and closed.
    /// </summary>
    public class StorageViewsRun : RegularGameRun
    {
        public StorageViewsRun() : base(new[] { "click OptionsButton" }, "wait 3", "key O", "click PickButton", "click OptionButton",
            "goods.add Wood 60", "click CompleteButton", "click HideButton", "click GoodsCategoryHUDSlot", "click GoodsHUDSlot", "click GoodsCategoryHUDSlot 1",
            "click GoodsHUDSlot 1", "click TrackedGoodsHUDSlot", "click 11.5 0 9.5", "click TrackedToggle", "key Escape", "click TrackedGoodsHUDSlot 1") { }
    }

    public class StorageViewsTests : IClassFixture<StorageViewsRun>
    {
        readonly StorageViewsRun run;
        public StorageViewsTests(StorageViewsRun run) => this.run = run;

        [Fact]
        public void AnOrderIsCompletedFromItsSlot()
        {
            Assert.True(run.Run.code == 0, run.Run.output);
            Assert.Contains("[completed, True]", run.After("click CompleteButton"));
        }

        [Fact]
        public void ThePickedGoodsCategoryClickedHidesItsGoodsAndClickedAgainShowsThem()
        {
            Assert.Contains("Nothing named GoodsHUDSlot is active", run.After("click GoodsHUDSlot"));
            Assert.DoesNotContain("Nothing named", run.After("click GoodsHUDSlot 1"));
        }

        [Fact]
        public void TheMainStoragesPanelShowsTheStoredGoodsOneOfWhichIsTrackedAndCloses()
        {
            Assert.Contains("StoragePanel (Rendania.Buildings.UI.StoragePanel) reuesting", run.After("click 11.5 0 9.5"));
            Assert.Contains("Nothing named TrackedGoodsHUDSlot is active", run.After("click TrackedGoodsHUDSlot"));
            Assert.DoesNotContain("Nothing named", run.After("click TrackedGoodsHUDSlot 1"));
            Assert.Contains("Back consumed by StoragePanel", run.After("key Escape"));
        }
    }

    /// <summary>A regular game where the villagers are fed but homeless (saved, the backup), then two houses house four.</summary>
    public class ResolveRun : RegularGameRun
    {
        public ResolveRun() : base(new[] { "click OptionsButton" }, "wait 70", "game.save", "click BuildingCategorySlot 2", "click BuildingSlot",
            "click 8.5 0 13.5", "click BuildingCategorySlot 2", "click BuildingSlot", "click 14.5 0 11.5", "wait 60") { }
    }

    public class ResolveTests : IClassFixture<ResolveRun>
    {
        readonly ResolveRun run;
        public ResolveTests(ResolveRun run) => this.run = run;

        static float FromResolve(JObject game) => (float)game["gameObjectives"]["reputationSources"][2];

        [Fact]
        public void FedVillagersEarnReputationFromResolveOnceHousedOnly()
        {
            Assert.True(run.Run.code == 0, run.Run.output);
            Assert.All(run.Backup["actors"]["villagers"], v => Assert.True(v["resolveEffects"]["BerriesEffect"] != null && v["resolveEffects"]["Homeless"] != null));
            Assert.Equal(0, FromResolve(run.Backup));
            Assert.Equal(4, run.Saved["actors"]["villagers"].Count(v => v["resolveEffects"]["Homeless"] == null));
            Assert.True(FromResolve(run.Saved) > 0);
        }
    }
}
