using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Rendania.Controller;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>
    /// Starts of host/ that play the world map's games, each on a folder of its own and back to the world map through the
    /// result popup: a returning player takes the event's seal fragments and plays the seal (seed 0: a sealed field at
    /// 0 -3.22 0; the sealed game's seal glade at fields 18-20 x 10-12, a tree beside it at 17 11), its order tracked on
    /// the HUD, then untracked; a returning player
    /// plays the event's game and takes its rewards; an ironman profile (seed 5: a field at 1.86 1.074 0) loses a game.
    /// </summary>
    public class WorldGamesRuns : IDisposable
    {
        static readonly string[] Returning = { "click OptionsButton", "click SkipTutorial", "click ConfirmButton", "click OptionsClose", "click NewGameButton" };
        readonly string[] folders = Enumerable.Range(0, 3).Select(_ => Directory.CreateTempSubdirectory("rendania-worldgames-").FullName).ToArray();
        public readonly (int code, string output) Seal, Event, Ironman;

        public WorldGamesRuns()
        {
            Seal = HostRun.Start(folders[0], Returning.Concat(new[] { "click WorldEvent(Clone)", "click Decision", "click 0 -3.22 0", "click ConfirmButton",
                "game.win", "debug.modes.natural-resources true", "click 17.5 0 11.5", "click 19.5 0 11.5", "click SealOrderSlot", "click TrackToggle", "click SealOrderSlot", "click CompleteButton", "wait 5",
                "click MenuButton" }).ToArray());
            Event = HostRun.Start(folders[1], Returning.Concat(new[] { "click WorldEvent(Clone)", "click GameDecision", "click CancelButton", "wait 1",
                "click WorldEvent(Clone)", "click GameDecision", "click ConfirmButton", "game.win", "click MenuButton", "wait 1.1", "click CancelButton",
                "click QuitWorldButton" }).ToArray());
            File.WriteAllText(Path.Combine(folders[2], "Profiles.save"), "[{}, {\"id\": \"iron\", \"name\": \"#1\", \"lastPickTime\": 1, \"isIronman\": true, \"isIronmanActive\": true, \"ironmanWorldSeed\": 5}]");
            Ironman = HostRun.Start(folders[2], "click NewGameButton", "click AcceptContractButton", "wait 3", "click 1.86 1.074 0", "click ConfirmButton",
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
            Assert.True(output.IndexOf("game_finished") > output.IndexOf("> click CompleteButton"), "reputation doesn't win a sealed game");
            Assert.Equal("Seal1", (string)runs.Read(0, "MetaSave.save")["stats"]["highestWonSeal"]);
            var cycle = runs.Read(0, "WorldSave.save")["cycle"];
            Assert.Equal(("Seal1", true, 0), ((string)cycle["sealTried"], (bool)cycle["sealWon"], (int)cycle["sealFragments"]));
            Assert.Equal((int)cycle["yearsInCycle"], (int)cycle["year"]);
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
            Assert.Equal(2, (int)world["cycle"]["sealFragments"]);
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
}
