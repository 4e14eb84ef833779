/*
 * One long game script runs once, and xUnit shares it through IClassFixture with every fact in
 * SettlementEventsTests. Each fact reads either the output printed after a given typed line, via
 * After, or the saved game JSON held in Saved. TraderRun and TraderTests follow the same pattern
 * with a shorter script about the trading post's trader leaving and a forced arrival. The facts
 * only read the shared run, so they do not depend on the order in which they execute.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>
    /// A regular game in which each of the settlement's events is played from its view: orders, newcomers, a blueprint
    /// (the picks that the order's reputation brings hidden) and the trading post it unlocks, a glade and its relic, a plain glade, the payment that the relic gives, cornerstones,
    /// the trader, a trade route; the trader's marker, the dangerous glade's and the opened plain glade's; then game time runs until the timed order fails.
    /// </summary>
    public class SettlementEventsRun : RegularGameRun
    {
        /// <summary>
        /// The order of lines is what the facts rely on. CompleteButton comes before Wood is added,
        /// so that click must finish nothing. The natural-resources debug mode is on only around
        /// the two tree clicks. Amber 10 is added between the two buy clicks, so the first buy
        /// lacks currency and the second pays. The closing "wait 60" and "wait 10" are separate
        /// lines so their outputs can be sliced apart.
        /// </summary>
        public SettlementEventsRun() : base(new[] { "meta.grantReward TradeRoutesUnlock", "click OptionsButton" }, "wait 3",
            "key O", "click PickButton", "click OptionButton", "click CompleteButton", "goods.add Wood 60", "click HideButton", "click DeliverButton",
            "newcomers.forceTraderArrival", "wait 1", "click NewcomersPopupButton", "click GroupButton",
            "click ReputationRewardButton", "click BlueprintButton", "click BlueprintsHideButton", "click BuildingCategorySlot 3", "click BuildingSlot 2",
            "click 13.5 0 9.5", "key Escape", "hover GladeMarker", "debug.modes.natural-resources true", "click 6.5 0 1.5", "click 11.5 0 6.5", "hover GladeIndicator 2",
            "debug.modes.natural-resources false",
            "click 2.5 0 2.5", "click WorkerSlot", "click RaceButton", "click StartInvestigationButton", "key Escape",
            "wait 20",
            "click SeasonRewardsButton", "click RerollButton", "click RewardButton", "effects.cornerstone.pack", "click SeasonRewardsButton 1", "click SkipButton",
            "wait 12", "click PaymentsPopupButton", "click PayButton", "click PaymentsHideButton",
            "show TraderIndicator", "click TraderIndicator", "click CancelButton", "click 13.5 0 9.5", "click TraderStorageSlots", "click TraderAmountButtons", "click TraderConfirmAmount",
            "click VillageStorageSlots", "click VillageAutoButton", "click VillageConfirmAmount", "click TradeButton",
            "click TraderBuyButton", "goods.add Amber 10", "click TraderBuyButton 1", "click AssaultButton", "click AssaultConfirmButton",
            "goods.add Berries 200", "goods.add Wood 1000", "goods.add Grain 200", "goods.add Herbs 200", "goods.add Clay 200",
            "click TradeRoutesPopupButton", "click AcceptOfferButton", "click RoutesHideButton",
            "wait 60", "wait 10") { }
    }

    public class SettlementEventsTests : IClassFixture<SettlementEventsRun>
    {
        readonly SettlementEventsRun run;
        readonly JObject game;
        /// <summary>
        /// The saved JSON is read from the fixture once and kept for this test instance.
        /// </summary>
        public SettlementEventsTests(SettlementEventsRun run) => (this.run, game) = (run, run.Saved);

        /// <summary>
        /// The reputation sources form an array indexed by position; for example, Reputation(1)
        /// must be 2 once the picked order is delivered.
        /// </summary>
        float Reputation(int source) => (float)game["gameObjectives"]["reputationSources"][source];
        /// <summary>
        /// Hostility sources are stored as Key/Value pairs; First throws when no entry has the key,
        /// which fails the test.
        /// </summary>
        JToken Hostility(int source) => game["hostility"]["sources"].First(s => (int)s["Key"] == source)["Value"];

        [Fact]
        public void APickedOrderIsDeliveredForReputationAndATimedOneFails()
        {
            Assert.True(run.Run.code == 0, run.Run.output);
            Assert.Contains("[completed, True]", run.After("click DeliverButton"));
            // Orders are keyed by tier name, and ToDictionary throws on a repeated tier, so each
            // tier is expected to appear once among the current orders.
            var orders = game["orders"]["currentOrders"].ToDictionary(o => (string)o["tierModel"]);
            Assert.True((bool)orders["Pickable"]["completed"] && !(bool)orders["Pickable"]["isFailed"]);
            Assert.True((bool)orders["Given"]["isFailed"]);
            // The delivered order's reputation lands in source 1 as 2 points.
            Assert.Equal(2, Reputation(1));
        }

        [Fact]
        public void ACornerstoneIsPickedAndTheNextSkippedForTheDeclineGood()
        {
            Assert.Contains("[Cor] Generate cornerstones for 1 Drizzle Second", run.Run.output);
            // The pattern accepts any pick whose name ends in Speed, so which speed cornerstone
            // was drawn does not matter.
            Assert.Matches(@"\[pick, \w*Speed\]", run.After("click RewardButton"));
            // Skipping the second pick stores 5 Wood instead of a cornerstone.
            Assert.Contains("Store [Wood:5]", run.After("click SkipButton"));
            // Neither pick may remain open in the saved game.
            Assert.Empty(game["gameplay"]["currentCornerstonePicks"]);
        }

        [Fact]
        public void NewcomersArriveWithTheirGoods()
        {
            Assert.Contains("Store [Berries:", run.After("click GroupButton"));
            // Once the group is accepted, no newcomer group is pending, and lastNewcomers holds a
            // time above zero.
            Assert.Null(game["newcomers"]["current"].Value<JObject>());
            Assert.True((float)game["newcomers"]["lastNewcomers"] > 0);
        }

        [Fact]
        public void TheTraderComesToTheTradingPostBuiltFromItsBlueprintTradesAndIsAssaulted()
        {
            Assert.Contains("[pick, TradingPost]", run.After("click BlueprintButton"));
            Assert.Contains("construction finished", run.Run.output);
            Assert.Contains("[Trade] Arrive Trader", run.Run.output);
            Assert.Contains("Store [Berries:10]", run.After("click TradeButton"));
            // The assault confirmation must kill someone for the trader assault reason, and the
            // trader is then recorded as assaulted.
            Assert.Contains("will die. Reason: Trader_AssaultDeath", run.After("click AssaultConfirmButton"));
            Assert.Equal("Trader", (string)game["trade"]["assaultedTraders"][0]);
        }

        [Fact]
        public void ACutTreeRevealsTheDangerousGladeWhoseRelicTheScoutResolves()
        {
            // The hostility entry keyed 30 holds 30 points at the end of the run.
            Assert.Equal(30, (int)Hostility(30)["points"]);
            Assert.Contains("will change to Scout", run.After("click RaceButton"));
            Assert.True((bool)game["buildings"]["relics"][0]["investigationFinished"]);
            Assert.Equal(1, Reputation(3));
        }

        [Fact]
        public void ACutTreeRevealsThePlainGladeWhoseRewardIsStoredAndWhichCountsAsAPlainGladeOnly()
        {
            // The second tree click, at 11.5 0 6.5, stores 10 Berries.
            Assert.Contains("Store [Berries:10]", run.After("click 11.5 0 6.5"));
            // The entry keyed 20 counts one source for 10 points, while the entry keyed 30 still
            // counts one; the second glade therefore adds nothing to key 30.
            Assert.Equal((1, 10), ((int)Hostility(20)["sourceAmount"], (int)Hostility(20)["points"]));
            Assert.Equal(1, (int)Hostility(30)["sourceAmount"]);
        }

        [Fact]
        public void TheTradersVisitAndTheGladesShowTheirMarkers()
        {
            Assert.Contains("Shown TraderIndicator: ", run.After("show TraderIndicator"));
            Assert.Contains("[POP] Show TraderPanel", run.After("click TraderIndicator"));
            Assert.Contains("Tooltip SimpleWorldTooltip: Dangerous glade | ", run.After("hover GladeMarker"));
            Assert.Contains("Tooltip GladeIndicatorTooltip: Grass | x4 | ", run.After("hover GladeIndicator 2"));
        }

        [Fact]
        public void ATradeRouteIsCollectedAndAPaymentPaid()
        {
            Assert.Contains("was  paid on time", run.After("click PayButton"));
            // The route collection is looked for only in the slice after "wait 60", not after the
            // final "wait 10".
            Assert.Contains("[TR] Collect route to", run.After("wait 60"));
        }

        /// <summary>
        /// The timed order's failure must appear in the last slice, after "wait 10".
        /// </summary>
        [Fact]
        public void TheTimedOrderRunsOutItsTimeFromItsStart() => Assert.Contains("orders_finished [order, Timed]", run.After("wait 10"));

        /// <summary>
        /// Without the Wood added later, the complete click must not finish any order.
        /// </summary>
        [Fact]
        public void AnOrderWithoutItsGoodsIsNotDelivered() => Assert.DoesNotContain("orders_finished", run.After("click CompleteButton"));

        [Fact]
        public void ARerollDrawsAnotherCornerstone()
        {
            // Group 1 is empty when the pattern does not match, so checking for an empty value
            // below also proves that the reroll line was printed.
            var shown = Regex.Match(run.After("click RerollButton"), @"cornerstone_reroll \[option_1, (\w+)\]").Groups[1].Value;
            var picked = Regex.Match(run.After("click RewardButton"), @"\[pick, (\w+)\]").Groups[1].Value;
            Assert.NotEqual("", shown);
            // The cornerstone picked after the reroll must differ from the one the reroll showed
            // as option_1.
            Assert.NotEqual(shown, picked);
        }

        [Fact]
        public void MerchandiseWithoutTheCurrencyIsNotBought()
        {
            // The first buy, made before any Amber is held, removes none; after 10 Amber is added,
            // the second buy removes 5.
            Assert.DoesNotContain("Remove: [Amber", run.After("click TraderBuyButton"));
            Assert.Contains("Remove: [Amber:5]", run.After("click TraderBuyButton 1"));
        }
    }

    /// <summary>A regular game where the trading post is built from the blueprint; its trader stays, leaves, and the next is forced.</summary>
    public class TraderRun : RegularGameRun
    {
        /// <summary>
        /// The post is built from the blueprint, the trader's stay runs out over "wait 92", and the
        /// post is then clicked to force the next trader before "wait 3".
        /// </summary>
        public TraderRun() : base(new[] { "click OptionsButton" }, "click ReputationRewardButton", "click BlueprintButton", "click BuildingCategorySlot 3",
            "click BuildingSlot 2", "click 13.5 0 9.5", "wait 92", "click 13.5 0 9.5", "click ForceButton", "click CancelButton", "wait 3") { }
    }

    public class TraderTests : IClassFixture<TraderRun>
    {
        readonly TraderRun run;
        public TraderTests(TraderRun run) => this.run = run;

        [Fact]
        public void TheTraderLeavesAfterItsStayAndTheEmptyPostForcesTheNextOne()
        {
            Assert.True(run.Run.code == 0, run.Run.output);
            var trade = run.Saved["trade"];
            var visit = trade["visit"];
            // A last departure time above zero shows that the first trader has left.
            Assert.True((float)trade["lastDeparture"] > 0);
            Assert.Contains("[Trade] Arrive Trader", run.After("wait 3"));
            // The visit must be marked forced, and the force must have been used exactly once.
            Assert.True((bool)visit["forced"] && (int)trade["forceArrivalUsages"] == 1);
            // A forced arrival comes before the travel's raw duration has run out from its start.
            Assert.True((float)visit["arrivalTime"] < (float)visit["travelStartTime"] + (float)visit["travelRawDuration"]);
        }
    }
}
