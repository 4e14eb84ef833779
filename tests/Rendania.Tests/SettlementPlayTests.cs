/*
 * One game script, shared by all facts in SettlementPlayTests through IClassFixture, walks through
 * the wood alert, three blueprint picks, building the trading post and tavern, trading for amber,
 * burning herbs and corruption. Each fact checks either the output printed after a typed line or
 * the saved game JSON.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>
    /// A regular game with trade routes, played as a new user would: the calendar hovered; the wood taken down to 2 and
    /// restocked (its alerts); the blueprint picks at reputation 0, 1 and 2; the trading post and the tavern built; a
    /// clerk in the tavern with grain in store; herbs burned at the hearth; amber bought from the trader, a ware bought
    /// with it, a route's offers extended with it; the hearth's corruption applied; then time runs.
    /// </summary>
    public class SettlementPlayRun : RegularGameRun
    {
        /// <summary>
        /// Wood is lowered by 18 and time runs, so the second monitor slot appears; restocking 100
        /// then removes it. Two Reputation effects between the picks raise the count so that three
        /// blueprint picks can be taken. Two amount-button clicks set the Amber bought.
        /// </summary>
        public SettlementPlayRun() : base(new[] { "meta.grantReward TradeRoutesUnlock", "click OptionsButton" },
            "click CalendarDisplay", "goods.remove Wood 18", "wait 3", "click MonitorsHUDSlot 2", "key Escape", "goods.add Wood 100", "wait 3",
            "click MonitorsHUDSlot",
            "click ReputationRewardButton", "click BlueprintButton", "effects.AddEffect Reputation", "effects.AddEffect Reputation",
            "click ReputationRewardButton", "click BlueprintButton", "click ReputationRewardButton", "click BlueprintButton",
            "click BuildingCategorySlot 3", "click BuildingSlot 2", "click 13.5 0 9.5", "key Escape",
            "click BuildingCategorySlot 3", "click BuildingSlot 1", "click 10.5 0 13.5", "key Escape", "newcomers.forceTraderArrival", "wait 40",
            "click 10.5 0 13.5", "click BuildingWorkerSlot", "click RacesMenuSlot", "key Escape", "goods.add Grain 20",
            "goods.add Herbs 20", "click 12.5 0 13.5", "click PositiveButton", "key Escape",
            "click 13.5 0 9.5", "click TraderStorageSlots 2", "click TraderAmountButtons", "click TraderAmountButtons", "click TraderConfirmAmount",
            "click VillageStorageSlots", "click VillageAutoButton", "click VillageConfirmAmount", "click TradeButton", "click TraderBuyButton",
            "click CancelButton", "click TradeRoutesPopupButton", "click ExtendOffersButton", "click RoutesHideButton",
            "effects.AddEffect Corruption", "wait 60") { }
    }

    public class SettlementPlayTests : IClassFixture<SettlementPlayRun>
    {
        readonly SettlementPlayRun run;
        public SettlementPlayTests(SettlementPlayRun run) => this.run = run;

        /// <summary>
        /// This reads the points of the hostility entry with the given key; First throws when the
        /// key is absent, which fails the test.
        /// </summary>
        int Hostility(int source) => (int)run.Saved["hostility"]["sources"].First(s => (int)s["Key"] == source)["Value"]["points"];

        [Fact]
        public void TheCalendarShowsItsTooltipAndPlayGoesOn()
        {
            Assert.True(run.Run.code == 0, run.Run.output);
            // Hovering the calendar must not log any exception in the lines that follow it.
            Assert.DoesNotContain("Exception", run.After("click CalendarDisplay"));
            Assert.Contains("[GS] Save completed!", run.After("game.save"));
        }

        [Fact]
        public void TheLowWoodAlertShowsWhileWoodIsLowAndGoesOnceRestocked()
        {
            Assert.Contains("[Build] Show Production", run.After("click MonitorsHUDSlot 2"));
            // Once Wood is restocked, the slot has gone, so clicking it reports that nothing by
            // that name is active.
            Assert.Contains("Nothing named MonitorsHUDSlot is active.", run.After("click MonitorsHUDSlot"));
        }

        [Fact]
        public void EachReputationThresholdOffersABlueprint()
        {
            var picks = Regex.Matches(run.Run.output, @"\[pick, (\w+)\]").Select(m => m.Groups[1].Value).ToList();
            // Order sorts the picks, so the three blueprints may be picked in any order, but there
            // must be exactly these three.
            Assert.Equal(new[] { "Extractor", "RainCatcher", "TradingPost" }, picks.Order());
            Assert.DoesNotContain("Can't generate reputation rewards", run.Run.output);
        }

        [Fact]
        public void AmberBoughtFromTheTraderBuysAWareAndExtendsARoutesOffers()
        {
            // With the amount button clicked twice, the trade stores 20 Amber; the ware then costs
            // 5, and extending the route's offers costs 10.
            Assert.Contains("Store [Amber:20]", run.After("click TradeButton"));
            Assert.Contains("Remove: [Amber:5]", run.After("click TraderBuyButton"));
            Assert.Contains("Remove: [Amber:10]", run.After("click ExtendOffersButton"));
            var town = run.Saved["trade"]["tradeTowns"][0];
            // The town's first entry must show one bonus route and three offers after the
            // extension.
            Assert.Equal((1, 3), ((int)town["bonusRoutes"], town["offers"].Count()));
        }

        [Fact]
        public void HerbsBurnedAtTheHearthLowerHostilityAndItsCorruptionRaisesIt()
        {
            Assert.Contains("Remove: [Herbs:1]", run.After("click PositiveButton"));
            // One herb burned leaves the entry keyed 1001 at -10, and the corruption effect leaves
            // the entry keyed 1000 at 20.
            Assert.Equal(-10, Hostility(1001));
            Assert.Equal(20, Hostility(1000));
        }

        [Fact]
        public void VillagersTakeTheirGrainMealAtTheTavern() =>
            Assert.True((int)run.Saved["stats"]["satisfiedNeeds"]["GrainNeed"] > 0, run.Run.output);
    }
}
