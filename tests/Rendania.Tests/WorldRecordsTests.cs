using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>
    /// A returning player's city, named Rendhaven on the embark screen and won on the field at 1.86 0 0, then the world map's views of what was played, each brought
    /// up as the README says and shown: the games history lists the won city, the goals popup's stats count the win and
    /// the time played, the wiki's cornerstones and traders tabs preview their first entry, and the cycle end popup shows
    /// the held fragments' reward in coins, the coins gained and the cycle's games and fragments.
    /// </summary>
    public class WorldRecordsTests
    {
        [Fact]
        public void TheHistoryTheGoalsStatsTheWikisNewTabsAndTheCycleEndShowWhatWasPlayed()
        {
            var folder = Directory.CreateTempSubdirectory("rendania-records-").FullName;
            var (code, output) = HostRun.Start(folder, "click OptionsButton", "click SkipTutorial", "click ConfirmButton", "click OptionsClose",
                "click NewGameButton", "click 1.86 0 0", "click NameInputField", "type Rendhaven", "click ConfirmButton", "click ConfirmButton", "key Space", "wait 1", "game.win", "click MenuButton",
                "click GamesHistoryPopupButton", "show GameHistorySlot", "click HideButton", "click CapitalGoalsButton", "show GoalsStatsPanel", "click HideButton",
                "click WorldMenuButton", "click WorldWiki", "click WikiCategoryButton 4", "show WikiEffectsPanel", "click WikiCategoryButton 5",
                "show WikiTradersPanel", "click CloseButton", "click WorldMenuClose",
                "click FinishButton", "show CycleRewardsPanel", "show CycleEndResourcesPanel", "show CycleStatsPanel");
            Directory.Delete(folder, true);
            string Shown(string name) => Regex.Match(output, $"Shown {name}: (.*)").Groups[1].Value;

            Assert.True(code == 0, output);
            // the city's name, its game's type, difficulty, time and years, the level, upgrades, and its villagers of the one race
            Assert.Equal("Rendhaven | Regular game | Settler 1 | 00:01 | Year I | 1 | 0 | 9", Shown("GameHistorySlot"));
            // goals completed, games finished, won, lost, the win ratio; the time played goes on
            Assert.Matches(@"^0 \| 1 \| 1 \| 0 \| 100% \| (?!0\.00:00:00)\d\.\d\d:\d\d:\d\d$", Shown("GoalsStatsPanel"));
            // the picked entry's name, label and description, then the list
            Assert.Equal("Paved Roads | No rarity | Villagers move 20% faster on roads. | Paved Roads | Swift Feet", Shown("WikiEffectsPanel"));
            Assert.Equal("Wandering Trader | Trader | A trader who travels from settlement to settlement. | Wandering Trader", Shown("WikiTradersPanel"));
            // no seal won: the 2 fragments held, paid as 8 coins; 40 coins gained, none spent; 1 game won, none lost, 2 fragments, none spent, no modifiers
            Assert.Equal("2 | 8 | Coins", Shown("CycleRewardsPanel"));
            Assert.Equal("40 | 0 | 40 (40)", Shown("CycleEndResourcesPanel"));
            Assert.Equal("1 | 0 | 2 | 0 | 0 | 0", Shown("CycleStatsPanel"));
        }
    }
}
