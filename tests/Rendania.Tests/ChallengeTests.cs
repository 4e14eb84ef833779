using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Rendania.Controller;
using Rendania.Services;
using Rendania.WorldMap;
using Rendania.WorldMap.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Rendania.Tests
{
    /// <summary>
    /// A returning player (the tutorial games behind, as GameFixture leaves them) embarks on the daily challenge, then on a
    /// custom game, from the world map. Embarking loads the game (scene 1), which saves the conditions it starts with; a
    /// daily game that can't start (on a day of the Sealed biome: no seal on its map yet) shows the error popup, whose menu
    /// button leads to the menu, where quitting saves them. The custom game then starts from the world map, not that game,
    /// with a seasonal effect, an embark good raised, an embark effect and the first daily modifier picked (the world map's
    /// modifiers' category closed first, which hides its modifier's toggle), saved as the first layout, the effect then
    /// unpicked and the layout loaded back.
    /// </summary>
    public class ChallengeRuns : IDisposable
    {
        public readonly string Folder = Directory.CreateTempSubdirectory("rendania-challenge-").FullName;
        public readonly (int code, string output) Daily, Custom;
        public readonly JToken DailyConditions, CustomConditions, CustomGame;

        public ChallengeRuns()
        {
            HostRun.Start(Folder, "click NewGameButton");
            var meta = Path.Combine(Folder, "MetaSave.save");
            var state = JObject.Parse(File.ReadAllText(meta));
            state["tutorial"]["persistentPhase"] = (int)Tutorial.Model.TutorialPhase.EndOfMetaIntro;
            File.WriteAllText(meta, state.ToString());
            Daily = HostRun.Start(Folder, "click LoadGameButton", "click DailyChallengePopupButton", "click DailyEmbarkButton", "click MenuButton", "click QuitAppButton");
            state = JObject.Parse(File.ReadAllText(meta));
            DailyConditions = state["gameConditions"];
            state["gameplay"]["hasActiveGame"] = false;
            File.WriteAllText(meta, state.ToString());
            Custom = HostRun.Start(Folder, "click LoadGameButton", "click CustomGamePopupButton", "click RaceToggle", "click Category", "click ModifierToggle",
                "click EmbarkGoodPlusButton", "click CustomEmbarkEffectSlot", "click RandomEffectsToggle", "click PickEffectsButton", "click SeasonalEffectPickSlot",
                "click SeasonalEffectsConfirm", "click CustomSaveButton", "click LayoutButton", "click CustomEmbarkEffectSlot", "click CustomLoadButton",
                "click LayoutButton", "click CustomEmbarkButton");
            CustomConditions = JObject.Parse(File.ReadAllText(meta))["gameConditions"];
            CustomGame = JObject.Parse(File.ReadAllText(Path.Combine(Folder, "Save.save")));
        }

        public void Dispose() => Directory.Delete(Folder, true);
    }

    public class ChallengeTests : IClassFixture<ChallengeRuns>
    {
        readonly ChallengeRuns runs;
        public ChallengeTests(ChallengeRuns runs) => this.runs = runs;

        [Fact]
        public void TheDailyChallengeEmbarksWithTodaysConditions()
        {
            Assert.Contains("Show DailyChallengePopup", runs.Daily.output);
            Assert.True((bool)runs.DailyConditions["isDailyChallange"], runs.Daily.output);
            Assert.Equal("Difficulty1", (string)runs.DailyConditions["difficulty"]);
            Assert.Contains((string)runs.DailyConditions["biome"], new[] { "Default", "Sealed" }); // the day's draw of the pickable biomes
        }

        [Fact]
        public void ACustomGameEmbarksWithThePickedRaceAndTheConfigsOptions()
        {
            Assert.Contains("Show CustomGamePopup", runs.Custom.output);
            Assert.True((bool)runs.CustomConditions["isCustomGame"], runs.Custom.output);
            Assert.Equal("Human", (string)runs.CustomConditions["races"][0]);
            Assert.Equal(20, (int)runs.CustomConditions["reputationToWin"]);
            Assert.Equal("ChallengeSwiftFeet", (string)runs.CustomConditions["earlyEffects"].Single());
            Assert.Equal(1, (int)runs.CustomGame["effects"]["perks"]["ChallengeSwiftFeet"]["stacks"]);
        }

        [Fact]
        public void ACustomGamesPicksAreSavedInALayoutLoadedBackAndEmbarkedWith()
        {
            Assert.Contains("Show SeasonalEffectsPickPopup", runs.Custom.output);
            var layout = JObject.Parse(File.ReadAllText(Path.Combine(runs.Folder, "CustomGamesLayout.save")))["layouts"][0];
            Assert.Equal("0", (string)layout["name"]);
            foreach (var picks in new[] { layout, runs.CustomConditions })
            {
                Assert.Equal(new[] { "DrizzleCalm" }, picks["seasonalEffects"].Select(e => (string)e["name"]));
                Assert.Equal(new[] { ("Wood", 21) }, picks["embarkGoods"].Select(g => ((string)g["name"], (int)g["amount"])));
                Assert.Equal(new[] { "Speed" }, picks["embarkEffects"].Values<string>());
            }
        }
    }

    [Collection("Game")]
    public class ChallengeLockTests
    {
        public ChallengeLockTests(GameFixture game) { }

        [Fact]
        public void WithoutItsPerkADailyChallengeOpensOnlyInTheDailyDebugMode()
        {
            var perks = MetaController.Instance.MetaServices.MetaStateService.Perks;
            var refresh = WorldController.Instance.WorldServices.WorldBlackboardService.OnCapitalClosed;
            var daily = Object.FindObjectOfType<DailyChallengePopupButton>().GetComponent<Button>();
            var custom = Object.FindObjectOfType<CustomGamePopupButton>().GetComponent<Button>();
            try
            {
                perks.dailyChallengeEnabled = perks.customGameEnabled = false;
                refresh.OnNext(UniRx.Unit.Default);
                Assert.False(daily.interactable);
                Assert.False(custom.interactable);
                DebugModes.Daily = true;
                refresh.OnNext(UniRx.Unit.Default);
                Assert.True(daily.interactable);
                Assert.False(custom.interactable);
            }
            finally
            {
                DebugModes.Daily = false;
                perks.dailyChallengeEnabled = perks.customGameEnabled = true;
                refresh.OnNext(UniRx.Unit.Default);
            }
        }

        // a custom game's seed field emptied by the player gets a seed drawn anew when the game reads it
        [Fact]
        public void AnEmptiedSeedFieldGivesTheCustomGameANewSeed()
        {
            var panel = Object.FindObjectOfType<Rendania.WorldMap.UI.CustomGames.CustomGameSeedPanel>(true);
            var input = panel.GetComponentInChildren<TMP_InputField>(true);
            input.text = "";
            var seed = panel.GetSeed();
            Assert.Equal(seed.ToString(), input.text);
        }
    }

    /// <summary>
    /// The day's challenge, embarked in process on 2 January 2026 (a day that draws the default biome, which reputation
    /// wins); the world's and the meta's states are put back after.
    /// </summary>
    [Collection("Game")]
    public class DailyChallengeRuleTests : IDisposable
    {
        readonly IDisposable kept, day;

        static IMetaServices Meta => MetaController.Instance.MetaServices;
        static IGameServices Game => GameController.Instance.GameServices;

        public DailyChallengeRuleTests(GameFixture game)
        {
            TheWorldMap.Ensure();
            kept = World.KeptStates();
            day = World.Swap(MainController.Instance.Build, "debugDailyTime", 1767355200000L);
        }

        public void Dispose()
        {
            day.Dispose();
            kept.Dispose();
        }

        static void Play(params string[] lines)
        {
            foreach (var line in lines) Host.Program.Play(line);
        }

        // the popup shows the day's modifiers (the positive one first), its embark bonus and its coins; the embarked game
        // holds them, applies the early modifier and the bonus, and once won pays the coins into the meta save
        [Fact]
        public void TheDailyPopupShowsTheDaysModifiersBonusAndCoinsAndTheGameAppliesAndPaysThem()
        {
            Play("click DailyChallengePopupButton");
            var content = UnityEngine.Object.FindObjectOfType<DailyChallengePopup>().transform.Find("Content");
            string[] Shown(string slot, string text) => content.Cast<Transform>().Where(t => t.gameObject.activeSelf && t.name.StartsWith(slot))
                .Select(t => t.Find(text).GetComponent<TMP_Text>().text).ToArray();
            Assert.Equal(new[] { "+10%", "\u201310%" }, Shown("ModifierEffectSlot", "Amount/Text"));
            Assert.Equal("+10%", Shown("EmbarkBonusSlot", "Amount/Text")[0]); // the drawn bonus before the caravan's effects
            Assert.Equal(new[] { "10" }, Shown("Currency", "Counter/Text"));
            var coins = Meta.MetaEconomyService.GetAmount("Coins");
            Play("click DailyEmbarkButton", "key Space", "wait 1");
            var conditions = Game.StateService.Conditions;
            Assert.Equal(("ChallengeSwiftFeet", "ChallengeHeavySteps"), (conditions.earlyEffects.Single(), conditions.lateEffects.Single()));
            Assert.Equal(10, conditions.rewards.Single(c => c.name == "Coins").amount);
            Assert.Equal("Speed", Meta.MetaStateService.GameConditions.embarkEffects[0]);
            Assert.Equal((1, 1), (Game.StateService.Effects.perks["ChallengeSwiftFeet"].stacks, Game.StateService.Effects.perks["Speed"].stacks));
            Play("game.win", "wait 0.1");
            Assert.Equal(coins + 10, Meta.MetaEconomyService.GetAmount("Coins"));
        }
    }
}
