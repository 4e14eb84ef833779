using System;
using System.IO;
using System.Linq;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Rendania.Controller;
using Rendania.Model.State;
using Rendania.Services;
using Rendania.Tutorial.Model;
using Rendania.WorldMap;
using UnityEngine;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>A new profile's tutorial game run through its first storm into the second year.</summary>
    public class SeasonsRun : IDisposable
    {
        public readonly string Folder = Directory.CreateTempSubdirectory("rendania-seasons-").FullName;
        public readonly (int code, string output) Run;
        public readonly JObject InStorm;

        public SeasonsRun()
        {
            Run = HostRun.Start(Folder, "click NewGameButton", "key Escape", "key Space", "wait 130", "game.save", "wait 20");
            InStorm = JObject.Parse(File.ReadAllText(Path.Combine(Folder, "Save.save")));
        }

        public void Dispose() => Directory.Delete(Folder, true);
    }

    public class SeasonsTests : IClassFixture<SeasonsRun>
    {
        readonly SeasonsRun run;
        public SeasonsTests(SeasonsRun run) => this.run = run;

        [Fact]
        public void AYearTurnsThroughItsSeasonsAndTheStormsEffectApplies()
        {
            Assert.True(run.Run.code == 0, run.Run.output);
            var moves = new[] { "1:Clearance:First", "1:Storm:First", "2:Drizzle:First" }.Select(d => run.Run.output.IndexOf("[CAL] Moved to " + d)).ToArray();
            Assert.True(moves[0] > 0 && moves[0] < moves[1] && moves[1] < moves[2], run.Run.output);
            Assert.True((bool)run.InStorm["seasonalEffects"]["effects"]["StormHostility"]["isActive"]);
            Assert.Equal(1, (int)run.InStorm["effects"]["perks"]["StormHostilityEffect"]["stacks"]);
        }

        [Fact]
        public void HostilityRisesALevelAndItsResolvePenaltyApplies()
        {
            Assert.Equal(1, (int)run.InStorm["hostility"]["level"]);
            Assert.Equal(1, (int)run.InStorm["actors"]["raceResolveEffects"]["Human"]["HostilityEffect"]["stacks"]);
        }
    }

    /// <summary>A regular game embarked on from the world map and ended; the world's and the meta's states are put back after.</summary>
    [Collection("Game")]
    public class SettlementEndTests : IDisposable
    {
        readonly GameFixture game;
        readonly TutorialPhase phase;
        readonly string world, meta;
        readonly Vector3Int field;

        static IMetaServices Meta => MetaController.Instance.MetaServices;
        static IGameServices Game => GameController.Instance.GameServices;

        public SettlementEndTests(GameFixture game)
        {
            this.game = game;
            TheWorldMap.Ensure();
            phase = Meta.TutorialService.Phase.Value;
            Meta.TutorialService.ResetTo(TutorialPhase.WorldEnd);
            world = JSON.ToJson(World.State);
            meta = JSON.ToJson(Meta.MetaStateService.State);
            var picked = World.Map.FieldsMap.Values.First(f => f.Biome == World.Settings.defaultBiome && World.Map.CanBePicked(f));
            picked.name = "PickedField";
            field = picked.CubicPos;
            Play("click PickedField", "click ConfirmButton", "key Space");
        }

        public void Dispose()
        {
            if (GameController.Instance != null) ToTheWorldMap();
            World.Set(World.StateService, "state", JSON.FromJson<WorldState>(world));
            World.Set(Meta.MetaStateService, "state", JSON.FromJson<MetaState>(meta));
            Meta.TutorialService.ResetTo(phase);
            ToTheWorldMap();
        }

        static void ToTheWorldMap()
        {
            MainController.Instance.LoadWorldMap().Forget();
            Host.Program.Settle();
        }

        static void Play(params string[] lines)
        {
            foreach (var line in lines) Host.Program.Play(line);
        }

        void AssertBackOnTheWorldMap()
        {
            Assert.Null(GameController.Instance);
            Assert.True(WorldController.Instance.WorldServices.Loaded);
            Assert.False(Meta.MetaStateService.Gameplay.hasActiveGame);
            Assert.True((bool)JObject.Parse(File.ReadAllText(Path.Combine(game.Folder, "Save.save")))["gameObjectives"]["finished"]);
        }

        [Fact]
        public void AWonGameGoesBackToTheWorldMapWithTheCityOnIt()
        {
            var won = World.State.cycle.gamesWonInCycle;
            Play("wait 1", "game.win", "click MenuButton");
            AssertBackOnTheWorldMap();
            Assert.True(World.Map.GetField(field).IsCity());
            Assert.Equal(won + 1, World.State.cycle.gamesWonInCycle);
        }

        [Fact]
        public void AnAbandonedGameIsLostAndGoesBackToTheWorldMapWithTheFailedCity()
        {
            var played = World.State.cycle.gamesPlayedInCycle;
            Play("wait 1", "click GameMenuButton", "click Abandon", "click ConfirmButton", "click MenuButton");
            AssertBackOnTheWorldMap();
            Assert.False(World.Map.GetField(field).IsCity());
            Assert.Contains(World.State.failedCities, c => c.field == field && !c.wasWon);
            Assert.Equal(played + 1, World.State.cycle.gamesPlayedInCycle);
        }

        [Fact]
        public void NoAutosaveRunsInATutorialPhase()
        {
            var save = Path.Combine(game.Folder, "Save.save");
            using var interval = World.Swap(World.Settings, "autoSaveInterval", 1f);
            Play("click GameMenuButton", "click QuitGameButton", "click LoadGameButton");
            var last = File.GetLastWriteTimeUtc(save);
            Meta.TutorialService.ResetTo(TutorialPhase.Tut1_Introduction);
            Play("wait 2.5");
            Assert.Equal(last, File.GetLastWriteTimeUtc(save));
            Meta.TutorialService.ResetTo(TutorialPhase.WorldEnd);
            Play("wait 2.5");
            Assert.NotEqual(last, File.GetLastWriteTimeUtc(save));
        }

        [Fact]
        public void ImpatienceAtItsCapLosesOnlyOnceTheGracePeriodRunsOut()
        {
            var reputation = Game.ReputationService;
            using var grace = World.Swap(Game.BiomeService.Reputation, "baseGracePeriod", 2f);
            Play("wait 0.1");
            reputation.AddReputationPenalty(reputation.GetReputationPenaltyToLoose(), ReputationChangeSource.Other, false);
            Play("wait 1.5");
            Assert.True(reputation.HasReputationPenaltyToLoose());
            Assert.False(Game.StateService.GameObjectives.hasLost);
            Play("wait 1");
            Assert.True(Game.StateService.GameObjectives.hasLost);
        }
    }
}
