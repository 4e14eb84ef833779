using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Rendania.Controller;
using Rendania.WorldMap.UI;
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
    /// with a seasonal effect, an embark good raised and an embark effect picked, saved as the first layout, the effect
    /// then unpicked and the layout loaded back.
    /// </summary>
    public class ChallengeRuns : IDisposable
    {
        public readonly string Folder = Directory.CreateTempSubdirectory("rendania-challenge-").FullName;
        public readonly (int code, string output) Daily, Custom;
        public readonly JToken DailyConditions, CustomConditions;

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
            Custom = HostRun.Start(Folder, "click LoadGameButton", "click CustomGamePopupButton", "click RaceToggle", "click EmbarkGoodPlusButton",
                "click CustomEmbarkEffectSlot", "click RandomEffectsToggle", "click PickEffectsButton", "click SeasonalEffectPickSlot",
                "click SeasonalEffectsConfirm", "click CustomSaveButton", "click LayoutButton", "click CustomEmbarkEffectSlot", "click CustomLoadButton",
                "click LayoutButton", "click CustomEmbarkButton");
            CustomConditions = JObject.Parse(File.ReadAllText(meta))["gameConditions"];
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
    }
}
