using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Rendania.Controller;
using Rendania.Model;
using Rendania.Services;
using Rendania.View.HUD.Goals;
using Rendania.WorldMap;
using Rendania.WorldMap.UI;
using Rendania.WorldMap.UI.Goals;
using TMPro;
using Xunit;
using Object = UnityEngine.Object;

namespace Rendania.Tests
{
    /// <summary>
    /// Starts of host/ that play the world map's games, each on a folder of its own and back to the world map through the
    /// result popup: a returning player wins a game next to the seal for its fragments and plays the seal (seed 0: a field
    /// at 0 -2.148 0, a sealed field beside it at 0 -3.22 0; the sealed game's seal glade at fields 18-20 x 10-12, a tree
    /// beside it at 17 11), its order tracked on the HUD, then untracked,
    /// then, continued, ends the cycle with the first seal taken off the contracts; a returning player
    /// plays the event's game and takes its rewards; an ironman profile (seed 5: a field at 1.86 1.074 0) loses a game.
    /// </summary>
    public class WorldGamesRuns : IDisposable
    {
        static readonly string[] Returning = { "click OptionsButton", "click SkipTutorial", "click ConfirmButton", "click OptionsClose", "click NewGameButton" };
        readonly string[] folders = Enumerable.Range(0, 4).Select(_ => Directory.CreateTempSubdirectory("rendania-worldgames-").FullName).ToArray();
        public readonly (int code, string output) Seal, Event, Ironman, Contracts;

        public WorldGamesRuns()
        {
            Seal = HostRun.Start(folders[0], Returning.Concat(new[] { "click 0 -2.148 0", "click ConfirmButton", "click ConfirmButton", "game.win", "click MenuButton",
                "click 0 -3.22 0", "click ConfirmButton", "click ConfirmButton", "game.win", "debug.modes.natural-resources true", "click 17.5 0 11.5", "click 19.5 0 11.5",
                "click SealOrderSlot", "click TrackToggle", "click SealOrderSlot", "click CompleteButton", "wait 5", "click MenuButton" }).ToArray());
            foreach (var file in Directory.GetFiles(folders[0])) File.Copy(file, Path.Combine(folders[3], Path.GetFileName(file)));
            Contracts = HostRun.Start(folders[3], "click LoadGameButton", "click FinishButton", "click ContractToggle", "click CycleEndConfirm", "wait 12",
                "click QuitWorldButton");
            Event = HostRun.Start(folders[1], Returning.Concat(new[] { "click WorldEvent(Clone)", "click GameDecision", "click CancelButton", "wait 1",
                "click WorldEvent(Clone)", "click GameDecision", "click ConfirmButton", "click ConfirmButton", "game.win", "click MenuButton", "wait 1.1", "click CancelButton",
                "click QuitWorldButton" }).ToArray());
            File.WriteAllText(Path.Combine(folders[2], "Profiles.save"), "[{}, {\"id\": \"iron\", \"name\": \"#1\", \"lastPickTime\": 1, \"isIronman\": true, \"isIronmanActive\": true, \"ironmanWorldSeed\": 5}]");
            Ironman = HostRun.Start(folders[2], "click NewGameButton", "click AcceptContractButton", "wait 3", "click 1.86 1.074 0", "click ConfirmButton", "click ConfirmButton",
                "click GameMenuButton", "click Abandon", "click ConfirmButton", "click MenuButton", "click ResultMenuButton", "click QuitAppButton");
        }

        public JToken Read(int run, string file) => JToken.Parse(File.ReadAllText(Path.Combine(folders[run], file)));

        public void Dispose()
        {
            foreach (var folder in folders) Directory.Delete(folder, true);
        }
    }

    public class WorldGamesTests : IClassFixture<WorldGamesRuns>
    {
        readonly WorldGamesRuns runs;
        public WorldGamesTests(WorldGamesRuns runs) => this.runs = runs;

        [Fact]
        public void TheSealsTrackedOrderShowsOnTheHUDUntilItsToggleUntracksIt()
        {
            var output = runs.Seal.output;
            var tracked = output.IndexOf("> click SealOrderSlot");
            var untracked = output.IndexOf("> click TrackToggle");
            Assert.True(tracked > 0 && untracked > tracked, output);
            Assert.DoesNotContain("Nothing named SealOrderSlot", output[tracked..untracked]);
            Assert.Contains("Nothing named SealOrderSlot is active.", output[untracked..output.IndexOf("> click CompleteButton")]);
        }

        [Fact]
        public void TheSealFoundInItsGladeAndCompletedWinsTheSealedGameAndEndsTheCycle()
        {
            var output = runs.Seal.output;
            Assert.DoesNotContain("Can't find sael", output);
            Assert.Contains("Show SealPanel", output);
            Assert.True(output.LastIndexOf("game_finished") > output.IndexOf("> click CompleteButton"), "reputation doesn't win a sealed game");
            Assert.Equal("Seal1", (string)runs.Read(0, "MetaSave.save")["stats"]["highestWonSeal"]);
            var cycle = runs.Read(0, "WorldSave.save")["cycle"];
            Assert.Equal(("Seal1", true, 2), ((string)cycle["sealTried"], (bool)cycle["sealWon"], (int)cycle["sealFragments"]));
            Assert.Equal((int)cycle["yearsInCycle"], (int)cycle["year"]);
        }

        // each won game, the sealed one too, adds the difficulty's 2 fragments; the first win's pay the seal's 2
        [Fact]
        public void AWonGamesFragmentsOpenTheSealedFieldWithoutTheEvent()
        {
            var output = runs.Seal.output;
            Assert.True(output.IndexOf("Loaded: game services", output.IndexOf("> click 0 -3.22 0")) > 0, output);
            var cycle = runs.Read(0, "WorldSave.save")["cycle"];
            Assert.Equal((4, 2), ((int)cycle["totalSealFragments"], (int)cycle["gamesWonInCycle"]));
            Assert.Single(runs.Read(0, "WorldSave.save")["worldEvents"]);
        }

        // the seal won unlocks the contracts, which the ended cycle's popup lists; the first seal taken off, the next map
        // holds the other only, and the cycle lasts the won seal's bonus year longer
        [Fact]
        public void AWonSealsContractsPlaceTheContractedSealOnTheNextMapAndItsBonusYearsLengthenTheCycle()
        {
            Assert.True(runs.Contracts.code == 0, runs.Contracts.output);
            Assert.Equal(new[] { "Seal2" }, runs.Read(3, "MetaSave.save")["gameplay"]["contractedSeals"].Values<string>());
            var world = runs.Read(3, "WorldSave.save");
            Assert.NotEmpty(world["seals"]);
            Assert.All(world["seals"], s => Assert.Equal("Seal2", (string)s["Value"]["model"]));
            Assert.Equal(4 + 1, (int)world["cycle"]["yearsInCycle"]);
        }

        [Fact]
        public void AnEventsGameWonIsResolvedWithItsRewardsOnTheNextWorldMap()
        {
            var output = runs.Event.output;
            Assert.Contains("world_event_result [event_name, Event1]\n[result, True]", output.Replace("\r", ""));
            Assert.Contains("Show WorldEventRewardsPopup", output);
            var world = runs.Read(1, "WorldSave.save");
            Assert.Empty(world["worldEvents"]);
            Assert.Equal(new[] { "Event1" }, world["cycle"]["finishedEvents"].Values<string>());
            Assert.Equal(2 + 2, (int)world["cycle"]["sealFragments"]);
            Assert.Contains(world["cities"], c => (int)c["Key"]["y"] == -3 && (int)c["Key"]["z"] == 3);
        }

        [Fact]
        public void ALostGameEndsTheIronmanRunAtTheNextWorldMap()
        {
            var output = runs.Ironman.output;
            Assert.True(output.IndexOf("Show IronmanResultPopup") > output.IndexOf("> click MenuButton"), output);
            Assert.Equal(1, (int)runs.Read(2, "iron/MetaSave.save")["stats"]["gamesLost"]);
            var profile = runs.Read(2, "Profiles.save")[1];
            Assert.Equal((false, false), ((bool)profile["isIronmanActive"], (bool)profile["ironmanResult"]));
        }
    }

    /// <summary>The world map's game rules, typed in process on the shared game.</summary>
    [Collection("Game")]
    public class WorldGamesRulesTests
    {
        public WorldGamesRulesTests(GameFixture game) => TheWorldMap.Ensure();

        static void Play(params string[] lines)
        {
            foreach (var line in lines) Host.Program.Play(line);
        }

        [Fact]
        public void AClosedEmbarkTakesTheEventsGameDecisionBack()
        {
            var cycle = World.State.cycle;
            Play("click WorldEvent(Clone)", "click GameDecision");
            Assert.Equal(new[] { "Modifier1Effect" }, cycle.activeEventsEffects);
            Play("click CancelButton", "wait 1");
            Assert.Empty(cycle.activeEventsEffects);
            Assert.Single(World.State.worldEvents.Values, e => !e.isActive);
        }

        [Fact]
        public void ADailyChallengeDrawnInTheSealedBiomeStartsWithItsSeal()
        {
            var build = MainController.Instance.Build;
            build.debugDailyTime = 86_400_000; // the first day's draw is the sealed biome
            try
            {
                Play("click DailyChallengePopupButton", "click DailyEmbarkButton");
                var game = GameController.Instance.GameServices;
                Assert.Equal("Sealed", game.BiomeService.CurrentBiome.Name);
                Assert.Contains(game.StateService.World.glades.SelectMany(g => g.buildings), b => b.name == "Seal" && b.field == game.StateService.World.sealField);
            }
            finally
            {
                build.debugDailyTime = 0;
                MetaController.Instance.MetaServices.MetaStateService.Gameplay.hasActiveGame = false;
                TheWorldMap.Ensure();
            }
        }
    }

    /// <summary>
    /// An embark on the shared game that goes on into the settlement: the field panel's seasonal effects, the event's cycle
    /// goal; the world's and the meta's states are put back after.
    /// </summary>
    [Collection("Game")]
    public class WorldConditionsTests : IDisposable
    {
        readonly IDisposable kept;

        static IGameServices Game => GameController.Instance.GameServices;

        public WorldConditionsTests(GameFixture game)
        {
            TheWorldMap.Ensure();
            kept = World.KeptStates();
        }

        public void Dispose() => kept.Dispose();

        static void Play(params string[] lines)
        {
            foreach (var line in lines) Host.Program.Play(line);
        }

        static string Text(Object view, string path) => ((UnityEngine.Component)view).transform.Find(path).GetComponent<TMP_Text>().text;

        // the difficulty's budget of 2 draws the positive effect of Drizzle and the negative one of Storm (1 each); each
        // moves the leaving rate (1) by half while its season lasts, beside the storm's hostility
        [Fact]
        public void TheFieldPanelsSeasonalEffectsAreDrawnForTheGameAndApplyInTheirSeasons()
        {
            World.Map.FieldsMap.Values.First(f => f.Biome == World.Settings.defaultBiome && World.Map.CanBePicked(f)).name = "PickedField";
            Play("click PickedField");
            var slots = Object.FindObjectsOfType<LockedSeasonEffectSlot>().Where(s => s.gameObject.activeSelf).ToList();
            Assert.Equal(new[] { true, false }, slots.Select(s => s.transform.Find("PositiveBG").gameObject.activeSelf));
            Play("click ConfirmButton", "click ConfirmButton", "key Space", "wait 6");
            var drawn = Game.StateService.Conditions.seasonalEffects.Select(e => World.Settings.GetSimpleSeasonalEffect(e.name)).ToList();
            Assert.Equal(new[] { "DrizzleCalm", "StormUnrest", "StormHostility" }, drawn.Select(e => e.Name));
            var effects = Game.StateService.SeasonalEffects.effects;
            Assert.Equal((true, false, 0.5f), (effects["DrizzleCalm"].isActive, effects["StormUnrest"].isActive, Game.StateService.Effects.leavingRate));
            Play("key 4");
            for (int i = 0; i < 60 && Game.CalendarService.Season != Season.Storm; i++) Play("wait 1");
            Play("wait 3");
            Assert.Equal((false, true, true, 1.5f), (effects["DrizzleCalm"].isActive, effects["StormUnrest"].isActive, effects["StormHostility"].isActive,
                Game.StateService.Effects.leavingRate));
        }

        // the event's goal option opens its field, whose panel shows the goal; the settlement's HUD lists it under the
        // event's name; the game won meets it, and the next world map pays the option's fragments
        [Fact]
        public void TheEventsGoalShowsOnTheFieldPanelAndInTheSettlementAndAWinCompletesIt()
        {
            var cycle = World.State.cycle;
            Play("click WorldEvent(Clone)", "click GoalDecision");
            Assert.True(Object.FindObjectOfType<StaticGoalSlot>()?.gameObject.activeSelf);
            Play("click ConfirmButton", "click ConfirmButton", "key Space", "wait 2");
            var hud = Object.FindObjectOfType<EventGoalsHUD>();
            Assert.True(hud.transform.Find("Content").gameObject.activeSelf);
            Assert.Equal(("Forgotten Ruin", "Win the settlement at the ruin. (0/1)"), (Text(hud, "Content/HeaderText"), Text(hud, "Content/GoalSlot/NameText")));
            var fragments = cycle.sealFragments;
            Play("game.win", "wait 0.1");
            Assert.True(cycle.activeCycleGoals.Single().completed);
            Play("click MenuButton", "wait 1.1", "click CancelButton");
            Assert.Empty(cycle.activeCycleGoals);
            Assert.Equal(new[] { "Event1" }, cycle.finishedEvents);
            Assert.Equal(fragments + 2 + 2, cycle.sealFragments);
        }
    }
}
