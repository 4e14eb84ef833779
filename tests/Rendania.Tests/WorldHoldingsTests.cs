using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>
    /// A returning player (seed 0) points at the embark screen's difficulty icon and points of the field beside the
    /// world's modifier (Modifier1 at (-2,-1,3), beside -0.93 1.611 0), wins there, takes the modifier reward's clay, wins
    /// a second game beside the modifier (-1.86 1.074 0), then, with the first seal marked won, opens the capital.
    /// </summary>
    public class WorldHoldingsRuns : IDisposable
    {
        public readonly string Folder = Directory.CreateTempSubdirectory("rendania-holdings-").FullName;
        public readonly (int code, string output) Run;

        public WorldHoldingsRuns()
        {
            Run = HostRun.Start(Folder, "click OptionsButton", "click SkipTutorial", "click ConfirmButton", "click OptionsClose", "click NewGameButton",
                "click -0.93 1.611 0", "hover DifficultyTooltip", "hover PointsTooltip", "click ConfirmButton", "click ConfirmButton", "game.win", "click MenuButton",
                "wait 2", "click ModifierRewardButton", "show CyclePerksHUD", "hover CyclePerkSlot",
                "click -1.86 1.074 0", "click ConfirmButton", "click ConfirmButton", "game.win", "click MenuButton", "wait 2",
                "show WorldCurrenciesBar", "show SealsHUD", "meta.setFinishedSeal 0", "click 0 0 0", "wait 2", "show SealPanel", "hover SealPanel");
        }

        public JToken Read(string file) => JToken.Parse(File.ReadAllText(Path.Combine(Folder, file)));

        public void Dispose() => Directory.Delete(Folder, true);
    }

    public class WorldHoldingsTests : IClassFixture<WorldHoldingsRuns>
    {
        readonly WorldHoldingsRuns runs;
        public WorldHoldingsTests(WorldHoldingsRuns runs) => this.runs = runs;

        // the first win's reward taken, the modifier is gone with its taken field and the second win beside it owes none
        [Fact]
        public void AModifierIsUsedUpByTheWinBesideIt()
        {
            var output = runs.Run.output;
            Assert.True(runs.Run.code == 0, output);
            Assert.Contains("[WM] Cycle Effect picked ClayReward", output);
            var world = runs.Read("WorldSave.save");
            Assert.Equal(2, (int)world["cycle"]["gamesWonInCycle"]);
            Assert.Empty(world["modifiers"]);
            Assert.Equal(0, (int)world["cycle"]["modifierRewardsToCollect"]);
        }

        // the coins and fragments held, the cycle's perk and its tooltip, the highest seal won in the capital's panel, the
        // difficulty's tooltip (Difficulty1: one effect of each kind, both of cost 1; the hostility's three levels) and the
        // preparation points' (the embark config's 3, no upgrade, no penalty)
        [Fact]
        public void TheWorldHUDShowsWhatThePlayerHolds()
        {
            var output = runs.Run.output;
            var coins = (int)runs.Read("MetaSave.save")["economy"]["metaCurrencies"]["Coins"];
            Assert.Contains($"Shown WorldCurrenciesBar: {coins}\n", output);
            Assert.Contains($"Shown SealsHUD: {(int)runs.Read("WorldSave.save")["cycle"]["sealFragments"]}\n", output);
            Assert.Contains("Shown CyclePerksHUD: 10\n", output);
            Assert.Contains("Tooltip CyclePerkTooltip: Clay for the caravans | The caravans of this cycle bring 10 Clay more. | Cycle perk", output);
            Assert.Contains("Shown SealPanel: Seal of Roots\n", output);
            Assert.Contains("Tooltip SimpleTooltip: Seal of Roots | The highest seal won. Years added to each cycle: 1", output);
            Assert.Contains("Tooltip DifficultyTooltip: Settler 1 | The forest lets a new settlement take root. | 1 | 1 | Mild - Mild | x1 | 3", output);
            Assert.Contains("Tooltip PreparationPointsTooltip: 3 | +3 | +0 | 0", output);
        }
    }
}
