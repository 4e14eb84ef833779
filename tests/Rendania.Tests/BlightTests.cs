using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>
    /// Rainpunk granted, a regular game: a workshop and, from the corruption button, a blight post built; the workshop's
    /// engine run on four water (two cysts) through the first storm (saved then); a second workshop built and the first
    /// removed, then a fighter put in the post for the second storm.
    /// </summary>
    public class BlightRun : RegularGameRun
    {
        public BlightRun() : base(Options, Lines) { }

        public static readonly string[] Options = { "meta.grantReward RainpunkReward", "click OptionsButton" };
        public static readonly string[] Lines = {
            "goods.add Wood 40", "click BuildingCategorySlot 1", "click BuildingSlot 2", "click 8.5 0 13.5", "key Escape",
            "click CorruptionButton", "click BuildingSlot 2", "click 12.5 0 11.5", "key Escape", "wait 40",
            "click 8.5 0 13.5", "click BuildingWorkerSlot", "click RacesMenuSlot", "click RainpunkTab", "click UnlockButton", "click PressureButton",
            "goods.add ClearWater 4", "key Escape", "wait 90", "game.save",
            "goods.add Wood 20", "click BuildingCategorySlot 1", "click BuildingSlot 2", "click 14.5 0 13.5", "key Escape", "wait 40",
            "key Delete", "click 8.5 0 13.5", "click ConfirmButton", "key Escape",
            "click 12.5 0 11.5", "click BuildingWorkerSlot", "click RacesMenuSlot", "key Escape", "wait 100" };
    }

    /// <summary>
    /// The blight run on into the next year, the fighter back at making fuel in the post, where the workshop whose cysts
    /// he fought is removed.
    /// </summary>
    public class BlightAfterFightRun : RegularGameRun
    {
        public BlightAfterFightRun() : base(BlightRun.Options, BlightRun.Lines.Concat(new[] {
            "wait 30", "key Delete", "click 14.5 0 13.5", "click ConfirmButton", "key Escape", "wait 10" }).ToArray()) { }
    }

    public class BlightTests : IClassFixture<BlightRun>, IClassFixture<BlightAfterFightRun>
    {
        readonly BlightRun run;
        readonly BlightAfterFightRun afterFight;
        public BlightTests(BlightRun run, BlightAfterFightRun afterFight) => (this.run, this.afterFight) = (run, afterFight);

        [Fact]
        public void EnginesMakeCystsThatCorruptTheHearthInAStormAndAFighterBurnsThem()
        {
            Assert.True(run.Run.code == 0, run.Run.output);
            Assert.True((bool)run.Backup["blightActivation"]["active"], run.Run.output);
            Assert.True((int)run.Backup["buildings"]["workshops"][0]["blight"]["activeCysts"] > 0);
            Assert.True((float)run.Backup["buildings"]["hearths"][0]["corruption"] > 0);
            Assert.Contains("in order to fight", run.After("wait 100"));
            // the removed workshop's two cysts went to the other one, where the fighter burned them
            var burned = (int)run.Saved["stats"]["cystsBurned"];
            Assert.True(burned > 0, run.Run.output);
            Assert.Equal(2, burned + (int)run.Buildings("workshops").Single()["blight"]["activeCysts"]);
        }

        [Fact]
        public void AFighterKeepsMakingFuelWhenABuildingHeFoughtIsRemoved()
        {
            Assert.Contains("entered BlightPost", afterFight.After("wait 30"));
            Assert.DoesNotContain("breaked", afterFight.After("click ConfirmButton"));
        }
    }
}
