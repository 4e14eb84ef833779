/*
 * A single scripted game points at five things in turn and prints their tooltips, then asks the
 * "show" command for a slot's texts and for a name that does not exist. Each hover is placed after
 * the clicks that open the view holding its target, and the following "click HideButton" or "key
 * Escape" closes that view again before the next one is opened. The tests look up each hover's
 * printed block by the same strings the run used.
 */
using System.Linq;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>
    /// A regular game, the pointer left over a cornerstone's effect, a good in the HUD, a need in the race panel, a
    /// building slot and the hearth on the map; then what the good's slot shows.
    /// </summary>
    public class TooltipsRun : RegularGameRun
    {
        /// <summary>
        /// The run builds its commands from this array and the tests look up output with it, so the
        /// two always match; editing an entry changes both sides.
        /// </summary>
        public static readonly string[] Hovers = { "hover EffectSlot", "hover GoodsHUDSlot", "hover RaceNeedSlot", "hover BuildingSlot", "hover 12.5 0 13.5" };

        public TooltipsRun() : base(new[] { "click OptionsButton" },
            "effects.cornerstone.pack", "click SeasonRewardsButton", Hovers[0], "click HideButton", Hovers[1],
            "click RacesHUDSlot", "click PanelButton", Hovers[2], "key Escape", "click BuildingCategorySlot", Hovers[3], "key Escape", Hovers[4], "show GoodsHUDSlot", "show Nothing") { }
    }

    public class TooltipsTests : IClassFixture<TooltipsRun>
    {
        readonly TooltipsRun run;
        public TooltipsTests(TooltipsRun run) => this.run = run;

        [Fact]
        public void ThePointerOverAThingShowsItsTooltipWithItsNameAndDescription()
        {
            Assert.True(run.Run.code == 0, run.Run.output);
            // The alternation accepts either effect name, and the percentage may be any whole
            // number.
            Assert.Matches(@"Tooltip EffectTooltip: (Swift Feet|Paved Roads) \| Villagers move \d+% faster", run.After(TooltipsRun.Hovers[0]));
            Assert.Contains("Tooltip GoodTooltip: Wood | Cut in the forest; used to build.", run.After(TooltipsRun.Hovers[1]));
            Assert.Contains("Tooltip RaceNeedTooltip: Berries | Need | Berries from the storage.", run.After(TooltipsRun.Hovers[2]));
            Assert.Contains("Tooltip BuildButtonTooltip: Woodcutters' Camp | Woodcutters cut trees in the forest nearby.", run.After(TooltipsRun.Hovers[3]));
            Assert.Contains("Tooltip BuildingTooltip: Ancient Hearth | The heart of the settlement. Keep its fire burning.", run.After(TooltipsRun.Hovers[4]));
            // Every hovered target is also checked for a printed exception, including the map
            // hover at index 4.
            Assert.All(TooltipsRun.Hovers, line => Assert.DoesNotContain("Exception", run.After(line)));
        }

        [Fact]
        public void ShowPrintsTheTextsThatAnObjectShows()
        {
            // (?m) lets ^ and $ match at line breaks, and \r? allows Windows line endings, so the
            // count must be alone on its own line.
            Assert.Matches(@"(?m)^Shown GoodsHUDSlot: \d+\r?$", run.After("show GoodsHUDSlot"));
            Assert.Contains("Nothing named Nothing is active.", run.After("show Nothing"));
        }
    }
}
