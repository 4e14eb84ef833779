using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>
    /// A returning player wins a game beside the world's modifier (Modifier1, beside the field at -0.93 1.611 0), so the
    /// world map offers the modifier rewards by itself (hidden) and again at the next embark's confirm, where the first
    /// reward (clay for the caravans) is picked; the embark screen closed and the field clicked again, its pick screen
    /// then takes the embark effect, holds the embark while the good, which costs more than is left, is picked too, gives
    /// its points back when it is clicked in the picked list, and embarks. A second start takes the other reward (a
    /// preparation point) from the popup that the world map shows by itself, so the effect and the good both fit.
    /// </summary>
    public class EmbarkPicksRuns : IDisposable
    {
        public readonly string Folder = Directory.CreateTempSubdirectory("rendania-embark-").FullName;
        public readonly string PointsFolder = Directory.CreateTempSubdirectory("rendania-embark-").FullName;
        public readonly (int code, string output) Run, Points;

        public EmbarkPicksRuns()
        {
            string[] won = { "click OptionsButton", "click SkipTutorial", "click ConfirmButton", "click OptionsClose", "click NewGameButton",
                "click -0.93 1.611 0", "click ConfirmButton", "click ConfirmButton", "game.win", "click MenuButton", "wait 2" };
            Run = HostRun.Start(Folder, won.Concat(new[] {
                "click ModifierRewardsHideButton", "click 1.86 0 0", "click ConfirmButton", "click ModifierRewardButton",
                "click CancelButton", "wait 1", "click 1.86 0 0", "click CaravanEffectSlot",
                "click RewardOfferSlot", "click GoodOfferSlot", "click ConfirmButton", "click GoodPickedSlot", "click ConfirmButton",
                "click ConfirmButton", "game.save" }));
            Points = HostRun.Start(PointsFolder, won.Concat(new[] {
                "click ModifierRewardButton 2", "click 1.86 0 0", "click RewardOfferSlot", "click GoodOfferSlot", "click ConfirmButton", "game.save" }));
        }

        public JToken Read(string file, string folder = null) => JToken.Parse(File.ReadAllText(Path.Combine(folder ?? Folder, file)));

        // the output from a typed line to the next one given
        public string Between(string from, string to)
        {
            int start = Run.output.IndexOf("> " + from, StringComparison.Ordinal);
            return Run.output.Substring(start, Run.output.IndexOf("> " + to, start, StringComparison.Ordinal) - start);
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
            Directory.Delete(PointsFolder, true);
        }
    }

    public class EmbarkPicksTests : IClassFixture<EmbarkPicksRuns>
    {
        readonly EmbarkPicksRuns runs;
        public EmbarkPicksTests(EmbarkPicksRuns runs) => this.runs = runs;

        [Fact]
        public void AGameWonBesideTheModifierOffersItsRewardsBeforeTheNextEmbark()
        {
            var output = runs.Run.output;
            Assert.True(runs.Run.code == 0, output);
            Assert.Contains("Show CycleEffectsPickPopup", runs.Between("wait 2", "click ModifierRewardsHideButton"));
            var confirm = runs.Between("click 1.86 0 0", "click ModifierRewardButton");
            Assert.Contains("Show CycleEffectsPickPopup", confirm);
            Assert.DoesNotContain("Loading scene 1", confirm);
            Assert.Contains("[WM] Cycle Effect picked ClayReward", output);
            var world = runs.Read("WorldSave.save");
            Assert.Equal(0, (int)world["cycle"]["modifierRewardsToCollect"]);
            Assert.Contains("ClayReward", world["effects"]["perks"].Select(p => (string)p["model"]));
            Assert.Equal(2, output.Split("Loaded: game services").Length - 1);
        }

        [Fact]
        public void TheEmbarkPicksArePaidInPointsAndTheGameStartsWithThePickedEffectAndTheCaravans()
        {
            var output = runs.Run.output;
            Assert.DoesNotContain("Nothing named", output);
            var over = runs.Between("click GoodOfferSlot", "click GoodPickedSlot");
            Assert.DoesNotContain("Show DecisionPopup", over);
            Assert.DoesNotContain("Loading scene 1", over);
            var back = runs.Between("click GoodPickedSlot", "game.save");
            Assert.True(back.IndexOf("Show DecisionPopup") < back.IndexOf("Loading scene 1"), output);
            var conditions = runs.Read("MetaSave.save")["gameConditions"];
            Assert.Equal(2, (int)conditions["embarkPointsUsed"]);
            var effects = conditions["embarkEffects"].Values<string>().ToList();
            Assert.Equal("Speed", effects[0]);
            Assert.Single(effects.Skip(1), e => e == "RoadSpeed" || e == "HubEffect");
            // the caravan's goods (its bonus: herbs or planks, from its table, and the reward's clay), without the good
            // that was put back
            var goods = conditions["embarkGoods"].Select(g => ((string)g["name"], (int)g["amount"])).ToList();
            Assert.Equal(4, goods.Count);
            Assert.Single(goods.Except(new[] { ("Wood", 20), ("Berries", 20), ("Clay", 10) }), g => g == ("Herbs", 10) || g == ("Planks", 5));
            var game = runs.Read("Save.save")["effects"];
            Assert.Contains("Speed", game["perks"].Select(p => ((JProperty)p).Name));
            Assert.Equal(1.1, (double)game["globalSpeedFactor"], 3);
        }

        [Fact]
        public void ThePreparationPointRewardLetsThePickScreenSpendAPointMore()
        {
            var output = runs.Points.output;
            Assert.Contains("[WM] Cycle Effect picked PointsReward", output);
            // the effect and the good (2 points each) fit in the 3 points and the reward's 1: no question, the game starts
            var embark = output.Substring(output.IndexOf("> click ConfirmButton", output.IndexOf("> click GoodOfferSlot")));
            Assert.DoesNotContain("Show DecisionPopup", embark);
            Assert.Contains("Loading scene 1", embark);
            var conditions = runs.Read("Save.save", runs.PointsFolder)["conditions"];
            Assert.Equal(4, (int)conditions["embarkPointsUsed"]);
            Assert.Equal(1, (int)conditions["bonusPreparationPointsUsed"]);
        }
    }
}
