/*
 * Checks how a game ends in two ways. EndRuns runs the host as separate processes: a first start
 * only makes a profile, whose meta save is then edited so the tutorial counts as done, and each
 * later run copies that folder, embarks with the same opening lines and keeps its output with one
 * parsed save. EndTests only reads those shared results, checking the order of printed lines and
 * values in the saves. SettlementEndRuleTests instead drives the game kept running in this
 * process: its constructor embarks on a field, each test runs, then Dispose returns to the world
 * map and puts back the kept states.
 */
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
using Xunit;

namespace Rendania.Tests
{
    /// <summary>
    /// A returning player's regular game, embarked on field (2, -1, -1) of the world map: a farm with its fields and farmer
    /// run through its first storm into the second year; won; abandoned.
    /// </summary>
    public class EndRuns : IDisposable
    {
        /// <summary>
        /// The profile made by the first start; each run works in its own subfolder, so the runs
        /// never see each other's saves.
        /// </summary>
        readonly string folder = Directory.CreateTempSubdirectory("rendania-end-").FullName;
        public readonly (int code, string output) Seasons, Won, Lost;
        /// <summary>
        /// InStorm is the game save written mid-storm; WonWorld and LostWorld are the world saves
        /// read after each run's process has exited.
        /// </summary>
        public readonly JObject InStorm, WonWorld, LostWorld;

        public EndRuns()
        {
            // Only the files this start writes are needed; its output is dropped.
            HostRun.Start(folder, "click NewGameButton");
            var meta = Path.Combine(folder, "MetaSave.save");
            var state = JObject.Parse(File.ReadAllText(meta));
            // Writing the phase into the saved meta makes every copied profile start past the meta
            // intro.
            state["tutorial"]["persistentPhase"] = (int)TutorialPhase.EndOfMetaIntro;
            File.WriteAllText(meta, state.ToString());
            (Seasons, InStorm) = Run("seasons", "Save.save", "click BuildingCategorySlot 1", "click BuildingSlot 3", "click 14.5 0 13.5",
                "click BuildingCategorySlot 1", "click BuildingSlot 4", "click 13.5 0 15.5", "click 14.5 0 15.5", "key Escape", "wait 20",
                "click 14.5 0 13.5", "click BuildingWorkerSlot", "click RacesMenuSlot", "key Escape", "wait 109", "game.save", "wait 20");
            (Won, WonWorld) = Run("won", "WorldSave.save", "game.win", "click MenuButton", "click QuitWorldButton");
            (Lost, LostWorld) = Run("lost", "WorldSave.save", "click GameMenuButton", "click Abandon", "click ConfirmButton", "click MenuButton", "click QuitWorldButton");
        }

        ((int, string), JObject) Run(string copy, string save, params string[] lines)
        {
            var dir = Path.Combine(folder, copy);
            Directory.CreateDirectory(dir);
            // GetFiles lists only files, so the subfolders of earlier runs are never copied into
            // later ones.
            foreach (var file in Directory.GetFiles(folder)) File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            // Each run starts with the same embark lines, then its own; the lines are joined into
            // one array for the params call.
            var run = HostRun.Start(dir, new[] { "click LoadGameButton", "click 1.86 0 0", "click ConfirmButton", "click ConfirmButton", "key Space", "wait 1" }.Concat(lines).ToArray());
            // The save is parsed only after the process has exited, so the file is complete.
            return (run, JObject.Parse(File.ReadAllText(Path.Combine(dir, save))));
        }

        public void Dispose() => Directory.Delete(folder, true);
    }

    public class EndTests : IClassFixture<EndRuns>
    {
        readonly EndRuns runs;
        public EndTests(EndRuns runs) => this.runs = runs;

        /// <summary>
        /// The field EndRuns embarks on, shaped like the world save's city keys so DeepEquals can
        /// match it.
        /// </summary>
        static readonly JToken Field = JObject.FromObject(new { x = 2, y = -1, z = -1 });

        static void AssertBackOnTheWorldMap((int code, string output) run, string result)
        {
            Assert.True(run.code == 0, run.output);
            // IndexOf returns -1 when the line is missing, which fails the end > 0 check.
            var end = run.output.IndexOf("game_finished [result, " + result + "]");
            // The world map must load after the MenuButton line and after the game's finish; if
            // the MenuButton line is missing, IndexOf gets a start of -1 and throws instead.
            Assert.True(end > 0 && run.output.IndexOf("Loaded: world services", run.output.IndexOf("> click MenuButton")) > end, run.output);
        }

        [Fact]
        public void AYearTurnsThroughItsSeasonsAndTheStormsEffectApplies()
        {
            Assert.True(runs.Seasons.code == 0, runs.Seasons.output);
            // A missing move gives -1; the first is checked to be > 0 and each later one to come
            // after the one before, so all three must be present and in order.
            var moves = new[] { "1:Clearance:First", "1:Storm:First", "2:Drizzle:First" }.Select(d => runs.Seasons.output.IndexOf("[CAL] Moved to " + d)).ToArray();
            Assert.True(moves[0] > 0 && moves[0] < moves[1] && moves[1] < moves[2], runs.Seasons.output);
            Assert.True((bool)runs.InStorm["seasonalEffects"]["effects"]["StormHostility"]["isActive"]);
            Assert.Equal(1, (int)runs.InStorm["effects"]["perks"]["StormHostilityEffect"]["stacks"]);
        }

        [Fact]
        public void AFarmsCropIsHarvestedInClearance()
        {
            var output = runs.Seasons.output;
            var harvest = output.IndexOf("Store [Grain:");
            Assert.Contains("will change to Farmer", output);
            // The first grain stored must fall between the move to Clearance and the move to
            // Storm; a missing store gives -1 and fails.
            Assert.True(harvest > output.IndexOf("[CAL] Moved to 1:Clearance:First") && harvest < output.IndexOf("[CAL] Moved to 1:Storm:First"), output);
        }

        [Fact]
        public void HostilityRisesALevelAndItsResolvePenaltyApplies()
        {
            Assert.Equal(1, (int)runs.InStorm["hostility"]["level"]);
            Assert.Equal(1, (int)runs.InStorm["actors"]["raceResolveEffects"]["Human"]["HostilityEffect"]["stacks"]);
        }

        [Fact]
        public void AWonGameGoesBackToTheWorldMapWithTheCityOnIt()
        {
            AssertBackOnTheWorldMap(runs.Won, "won");
            Assert.Contains(runs.WonWorld["cities"], c => JToken.DeepEquals(c["Key"], Field));
            Assert.Equal(1, (int)runs.WonWorld["cycle"]["gamesWonInCycle"]);
        }

        [Fact]
        public void AnAbandonedGameIsLostAndGoesBackToTheWorldMapWithTheFailedCity()
        {
            AssertBackOnTheWorldMap(runs.Lost, "lost");
            Assert.DoesNotContain(runs.LostWorld["cities"], c => JToken.DeepEquals(c["Key"], Field));
            Assert.Contains(runs.LostWorld["failedCities"], c => JToken.DeepEquals(c["field"], Field));
            Assert.Equal(1, (int)runs.LostWorld["cycle"]["gamesPlayedInCycle"]);
            // Splitting on the line gives one more piece than there are matches, so exactly one
            // abandoned finish is printed.
            Assert.Equal(1, runs.Lost.output.Split("game_finished [result, abandoned]").Length - 1);
        }
    }

    /// <summary>The rules, in a regular game embarked on in process; the world's and the meta's states are put back after.</summary>
    [Collection("Game")]
    public class SettlementEndRuleTests : IDisposable
    {
        readonly GameFixture game;
        readonly IDisposable kept;

        /// <summary>
        /// Both properties read the singletons on each use, so they follow whichever controller is
        /// loaded at that moment.
        /// </summary>
        static IMetaServices Meta => MetaController.Instance.MetaServices;
        static IGameServices Game => GameController.Instance.GameServices;

        public SettlementEndRuleTests(GameFixture game)
        {
            this.game = game;
            TheWorldMap.Ensure();
            // Disposed in Dispose, after the test and the return to the world map, so each test
            // starts from the same world and meta.
            kept = World.KeptStates();
            // First throws if no field of the default biome can be picked; the name given next is
            // what the click line looks up.
            var picked = World.Map.FieldsMap.Values.First(f => f.Biome == World.Settings.defaultBiome && World.Map.CanBePicked(f));
            picked.name = "PickedField";
            Play("click PickedField", "click ConfirmButton", "click ConfirmButton", "key Space");
        }

        public void Dispose()
        {
            // A test that has already left the game has no game to leave.
            if (GameController.Instance != null) ToTheWorldMap();
            kept.Dispose();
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

        [Fact]
        public void NoAutosaveRunsInATutorialPhase()
        {
            var save = Path.Combine(game.Folder, "Save.save");
            // Autosaving every second; disposing the swap at the test's end undoes it.
            using var interval = World.Swap(World.Settings, "autoSaveInterval", 1f);
            // Quitting and loading again leaves a save whose write time is the baseline.
            Play("click GameMenuButton", "click QuitGameButton", "click LoadGameButton");
            var last = File.GetLastWriteTimeUtc(save);
            Meta.TutorialService.ResetTo(TutorialPhase.Tut1_Introduction);
            // 2.5 s at a 1 s interval would give two autosaves outside a tutorial phase.
            Play("wait 2.5");
            Assert.Equal(last, File.GetLastWriteTimeUtc(save));
            Meta.TutorialService.ResetTo(TutorialPhase.WorldEnd);
            Play("wait 2.5");
            Assert.NotEqual(last, File.GetLastWriteTimeUtc(save));
        }

        // a loss turns each reputation point into the biome's 10 experience and pays the field's coins in the share of
        // reputation reached; stored experience and coins add theirs; experience past a level's end goes on in the next
        [Fact]
        public void ALostGamesReputationAndStoredGoodsTurnIntoExperienceAndCoinsAndALevel()
        {
            var level = Meta.MetaStateService.Level;
            (level.level, level.exp, level.targetExp) = (1, 90, 100);
            // The coins the embark conditions promise, read before the game ends.
            var rewards = Game.StateService.Conditions.rewards.Single(c => c.name == "Coins").amount;
            var coins = Meta.MetaEconomyService.GetAmount("Coins");
            Game.ReputationService.AddReputationPoints(3, ReputationChangeSource.Other, null);
            Play("goods.add CoinsGood 7", "goods.add ExpGood 4", "game.loose", "wait 0.1");
            // 3 points at 10 experience each plus 4 stored gives 34; 90 + 34 = 124, which passes
            // level 1's 100 and leaves 24 toward level 2's 200.
            Assert.Equal((2, 24, 200), (level.level, level.exp, level.targetExp));
            Assert.Contains("AltarUnlock", Meta.MetaStateService.Rewards.activeRewards);
            // The reward is paid in the share 3 of 12 reputation; dividing by 12f keeps the
            // fraction until rounding, so a reward of 20 gives 5, plus the 7 stored coins.
            Assert.Equal(coins + UnityEngine.Mathf.RoundToInt(rewards * 3 / 12f) + 7, Meta.MetaEconomyService.GetAmount("Coins"));
            // the level-up popup shows the new level and its reward; closed, it lets the result's bar go on into level 2
            var popup = UnityEngine.Object.FindObjectOfType<View.HUD.MetaLevelUpPopup>().transform.Find("Content");
            Play("wait 6");
            Assert.Equal(("Level 2", "Altar"), (popup.Find("LevelText").GetComponent<TMPro.TMP_Text>().text, popup.Find("RewardSlot/Name").GetComponent<TMPro.TMP_Text>().text));
            Play("click LevelUpCloseButton", "wait 2");
            Assert.False(popup.gameObject.activeSelf);
            Assert.Equal("24/200", UnityEngine.Object.FindObjectOfType<View.HUD.Result.GameProgressionPanel>().transform.Find("ExpText").GetComponent<TMPro.TMP_Text>().text);
        }

        // a won game's result shows a row a score source it earned, each the source's points times the difficulty's score
        // multiplier (2), and their total, which the new city on the world map keeps
        [Fact]
        public void AWonGamesResultShowsItsScoreRowsTimesTheMultiplierAndTheNewCityKeepsTheTotal()
        {
            // Read while the game is loaded, since the world state is checked after leaving it.
            var field = Game.StateService.Conditions.worldMapField;
            Play("game.win", "wait 0.1");
            var panel = UnityEngine.Object.FindObjectOfType<View.HUD.Result.GameScorePanel>().transform;
            string Text(UnityEngine.Transform t, string name) => t.Find(name).GetComponent<TMPro.TMP_Text>().text;
            var rows = panel.Cast<UnityEngine.Transform>().Where(t => t.gameObject.activeSelf && t.GetComponent<View.HUD.Result.ScoreSlot>() != null)
                .Select(t => (Text(t, "Label"), Text(t, "Score"))).ToArray();
            // Each score is the source's points times 2, e.g. 12 reputation gives 24; the rows add
            // up to 158.
            Assert.Equal(new[] { ("Victory", "20"), ("Reputation (12)", "24"), ("Impatience left (12)", "24"), ("No villager died", "10"),
                ("No villager left", "10"), ("Low impatience", "30"), ("Quick settlement", "40") }, rows);
            Assert.Equal(("Score: 158", "Difficulty multiplier: x2.0"), (Text(panel, "RewardsHeader"), Text(panel, "Multiplier")));
            Play("click MenuButton", "wait 1");
            // The city on the field keeps the multiplied total.
            Assert.Equal(158, World.State.cities[field].score);
        }

        [Fact]
        public void TheListenersVolumeFollowsTheMasterVolume()
        {
            var volume = MainController.Instance.AppServices.ClientPrefsService.MasterVolume;
            var before = volume.Value;
            volume.Value = 0.5f;
            // Checked with no wait: the listener follows the change at once.
            Assert.Equal(0.5f, UnityEngine.AudioListener.volume);
            // Set back so later tests in the collection keep the volume they had.
            volume.Value = before;
        }

        [Fact]
        public void TheShownOrdersPopupsHideButtonIsClickedNotANewsSlotsBehindIt()
        {
            // Found before the orders popup is opened by key O.
            var content = UnityEngine.Object.FindObjectOfType<View.HUD.Orders.OrdersPopup>().transform.Find("Content").gameObject;
            Play("wait 3", "key O");
            // A news slot is published while the popup shows; the click must still reach the
            // popup's HideButton.
            Game.NewsService.PublishNews("news");
            Play("wait 0.1");
            Assert.True(content.activeSelf);
            Play("click HideButton");
            Assert.False(content.activeSelf);
        }

        [Fact]
        public void ImpatienceAtItsCapLosesOnlyOnceTheGracePeriodRunsOut()
        {
            var reputation = Game.ReputationService;
            // A 2 s grace period instead of the biome's.
            using var grace = World.Swap(Game.BiomeService.Reputation, "baseGracePeriod", 2f);
            Play("wait 0.1");
            // Adds exactly the penalty still needed to lose, so impatience sits at its cap.
            reputation.AddReputationPenalty(reputation.GetReputationPenaltyToLoose(), ReputationChangeSource.Other, false);
            // At 1.5 s the grace period has not run out: the cap holds, but the game is not yet
            // lost.
            Play("wait 1.5");
            Assert.True(reputation.HasReputationPenaltyToLoose());
            Assert.False(Game.StateService.GameObjectives.hasLost);
            // About 2.6 s in all, past the 2 s grace.
            Play("wait 1");
            Assert.True(Game.StateService.GameObjectives.hasLost);
        }

        [Fact]
        public void HostilitysResolvePenaltyStacksWithItsLevelAndFallsWithIt()
        {
            var villager = Game.VillagersService.Villagers.Values.First().state.resolveEffects;
            var race = Game.StateService.Actors.raceResolveEffects["Human"];
            // Adding 25 then 100 brings hostility to level 2; the race's stacks and the villager's
            // ticks follow the level.
            Play("hostility.AddHostility 25", "hostility.AddHostility 100", "wait 0.1");
            Assert.Equal((2, 2, 2), (Game.HostilityService.Level.Value, race["HostilityEffect"].stacks, villager["HostilityEffect"].ticks));
            // Taking 50 off drops the level to 1, and the stacks and ticks fall with it.
            Play("hostility.AddHostility -50", "wait 0.1");
            Assert.Equal((1, 1, 1), (Game.HostilityService.Level.Value, race["HostilityEffect"].stacks, villager["HostilityEffect"].ticks));
        }
    }
}
