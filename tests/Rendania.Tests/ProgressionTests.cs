using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>
    /// A returning player's progression: a won game raises the level, whose reward unlocks the altar, and its coins buy the
    /// capital's upgrade; the next game's altar pick is paid in coins with villagers kept back, and that game, lost in its
    /// second year with a reputation point and stored coins, adds experience and coins too.
    /// </summary>
    public class ProgressionTests
    {
        [Fact]
        public void FinishedGamesGiveExperienceAndCoinsThatRaiseTheLevelAndPayForTheUpgradeAndTheAltar()
        {
            var folder = Directory.CreateTempSubdirectory("rendania-progression-").FullName;
            var (code, output) = HostRun.Start(folder, "click OptionsButton", "click SkipTutorial", "click ConfirmButton", "click OptionsClose",
                "click NewGameButton", "click 1.86 0 0", "click ConfirmButton", "click ConfirmButton", "key Space", "wait 1", "game.win", "click MenuButton",
                "click CapitalUpgradesPopupButton", "click CapitalUpgradeSlot", "click UnlockButton", "click CloseButton",
                "click 1.86 1.074 0", "click ConfirmButton", "click ConfirmButton", "key Space", "click BuildingCategorySlot 3", "click BuildingSlot 2",
                "click 8.5 0 13.5", "key Escape", "wait 40", "effects.AddEffect Reputation", "wait 86", "click AltarIndicator",
                "click VillagersCheckbox", "click AltarPickButton", "wait 60", "goods.add CoinsGood 7", "game.loose", "click MenuButton",
                "click QuitWorldButton");
            var meta = JObject.Parse(File.ReadAllText(Path.Combine(folder, "MetaSave.save")));
            Directory.Delete(folder, true);

            Assert.True(code == 0, output);
            Assert.Contains("meta_level_up", output.Substring(output.IndexOf("> game.win")));
            // the lifetime coins when the upgrade is bought: what the won game gave
            var won = int.Parse(Regex.Match(output, @"\[structure_Coins, (\d+)\]").Groups[1].Value);
            Assert.Matches(@"Altar \[\d+\] at \(8 13\) construction finished", output);
            Assert.Contains("Hide AltarPanel", output.Substring(output.IndexOf("> click AltarPickButton")));
            Assert.DoesNotContain("Altar_Sacrifice", output);
            Assert.Contains("[CAL] Moved to 2:Drizzle", output);
            // 12 reputation at 10 a point fills level 1 (100) and leaves 20; the lost game's point adds 10
            Assert.Equal((2, 30), ((int)meta["level"]["level"], (int)meta["level"]["exp"]));
            Assert.Contains("AltarUnlock", meta["rewards"]["activeRewards"].Values<string>());
            int lifetime = (int)meta["economy"]["lifetimeMetaCurrencies"]["Coins"], balance = (int)meta["economy"]["metaCurrencies"]["Coins"];
            Assert.Equal(3 + 20, lifetime - balance);
            Assert.True(won >= 23 && lifetime >= won + 7, output);
        }
    }
}
