using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>A start of the host with the player's lines; what it printed after a line, up to the next one.</summary>
    public abstract class SettlementStatusRun : IDisposable
    {
        public readonly string Folder = Directory.CreateTempSubdirectory("rendania-status-").FullName;
        public readonly (int code, string output) Run;

        protected SettlementStatusRun(params string[] lines) => Run = HostRun.Start(Folder, lines);

        // after the n-th time (from 1) that the line was typed
        public string After(string line, int n = 1) =>
            string.Join("\n", Run.output.Split('\n').SkipWhile(l => l != "> " + line || --n > 0).Skip(1).TakeWhile(l => !l.StartsWith("> ")));

        public void Dispose() => Directory.Delete(Folder, true);
    }

    /// <summary>
    /// A custom game (impatience to lose 20, 0.1 a second): an order delivered brings reputation; impatience fills in about
    /// 200 s of game time, then the grace period (10 s) runs out and the game is lost.
    /// </summary>
    public class ReputationBarRun : SettlementStatusRun
    {
        public ReputationBarRun() : base("click OptionsButton", "click SkipTutorial", "click ConfirmButton", "click OptionsClose", "click NewGameButton",
            "click CustomGamePopupButton", "click CustomEmbarkButton", "key Space", "wait 3",
            "key O", "click PickButton", "click OptionButton", "goods.add Wood 60", "click HideButton", "click DeliverButton",
            "show ReputationPrompt", "show ImpatiencePrompt", "hover ReputationBarTrigger", "key 4", "wait 60", "key 1", "wait 20",
            "show GracePeriodTimer", "wait 5", "show GracePeriodTimer", "wait 5") { }
    }

    public class ReputationBarTests : IClassFixture<ReputationBarRun>
    {
        readonly ReputationBarRun run;
        public ReputationBarTests(ReputationBarRun run) => this.run = run;

        [Fact]
        public void AnOrdersReputationFillsTheBarWithItsReasonAndFullImpatienceCountsTheGracePeriodDown()
        {
            Assert.True(run.Run.code == 0, run.Run.output);
            Assert.Contains("Shown ReputationPrompt: Reputation +2 | Reputation (x1)", run.After("show ReputationPrompt"));
            Assert.Contains("Shown ImpatiencePrompt: Impatience -2 | Reputation gained (x1)", run.After("show ImpatiencePrompt"));
            Assert.Contains("Tooltip SimpleTooltip: Reputation: 2 | Resolve brings 0.00 a minute.", run.After("hover ReputationBarTrigger"));
            // the timer shown once impatience is full, counting down the seconds left
            int Left(int n) => int.Parse(Regex.Match(run.After("show GracePeriodTimer", n), @"Shown GracePeriodTimer: 00:(\d\d)").Groups[1].Value);
            Assert.InRange(Left(1), Left(2) + 4, 10);
            Assert.InRange(Left(2), 1, 5);
            Assert.DoesNotContain("GameResultPopup", run.After("wait 5"));
            Assert.Contains("[POP] Show GameResultPopup", run.After("wait 5", 2));
        }
    }

    /// <summary>
    /// A regular game, logged in to the stand-in streaming service: the seasonal effects' opening panel, a cornerstone
    /// picked, the totals, a water tank, the needs overview, the conditions in the game menu, a viewer joining the town.
    /// </summary>
    public class SettlementStatusViewsRun : SettlementStatusRun
    {
        public SettlementStatusViewsRun() : base("click OptionsButton", "click SkipTutorial", "click ConfirmButton", "click TwitchButton", "click LoginButton",
            "wait 1", "click TwitchClose", "click NewGameButton", "click 1.86 0 0", "click ConfirmButton", "click ConfirmButton",
            "show SeasonEffectsInitialPanel", "key Space", "wait 20", "show SeasonEffectsInitialPanel", "hover SeasonSimpleEffectSlot",
            "click SeasonRewardsButton", "click RewardButton", "hover PerkSlot 2", "show RacesStatsHUD", "hover WaterTankHUDBar",
            "click ResolvePopupButton", "show ResolvePopup", "click HideButton", "click GameMenuButton", "show ConditionsHUD",
            "hover ResourcesConditionsTooltipTrigger", "key Escape", "twitch.chatmsg ann !town", "wait 1", "show TwitchHUD",
            "hover TwitchActorSlot", "show MonitorsHUD") { }
    }

    public class SettlementStatusViewsTests : IClassFixture<SettlementStatusViewsRun>
    {
        readonly SettlementStatusViewsRun run;
        public SettlementStatusViewsTests(SettlementStatusViewsRun run) => this.run = run;

        [Fact]
        public void TheHudShowsSeasonalEffectsPerksTotalsTanksNeedsConditionsAndTheChatGamesRoster()
        {
            Assert.True(run.Run.code == 0, run.Run.output);
            Assert.Contains("Shown SeasonEffectsInitialPanel: 0 | 0 | 0 | The Altar", run.After("show SeasonEffectsInitialPanel"));
            Assert.Contains("Nothing named SeasonEffectsInitialPanel is active.", run.After("show SeasonEffectsInitialPanel", 2));
            Assert.Contains("Tooltip SeasonSimpleEffectTooltip: Calm Drizzle | Villagers are 50% less likely to leave.", run.After("hover SeasonSimpleEffectSlot"));
            Assert.Matches(@"Tooltip PerkTooltip: [^|]+ \| [^|]+ \| Cornerstone", run.After("hover PerkSlot 2"));
            Assert.Contains("Shown RacesStatsHUD: 8 | 9 | 9", run.After("show RacesStatsHUD"));
            Assert.Contains("Tooltip SimpleTooltip: Clear Water | 0 of 0 in the tanks.", run.After("hover WaterTankHUDBar"));
            Assert.Contains("Shown ResolvePopup: 20 | 0 | 0 | 9 | 9 | 0.00 | 0.00", run.After("show ResolvePopup"));
            Assert.Contains("Shown ConditionsHUD: Fertile", run.After("show ConditionsHUD"));
            Assert.Contains("Tooltip ResourcesConditionsTooltip: Fertile", run.After("hover ResourcesConditionsTooltipTrigger"));
            Assert.Contains("Shown TwitchHUD: Town | Forest", run.After("show TwitchHUD"));
            Assert.Contains("| ann", run.After("hover TwitchActorSlot"));
            Assert.Contains("ann joined the town.", run.After("show MonitorsHUD"));
        }
    }
}
