using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>
    /// The menu's version; the clearance's autopause and the FPS counter turned on in the options; in a regular game a
    /// workshop placed, the pointer left over it and V pressed, the copy placed; the recipes popup's search focused and
    /// Space pressed; then at speed 3 up to the clearance.
    /// </summary>
    public class AutopauseRun : RegularGameRun
    {
        public AutopauseRun() : base(new[] { "show VersionText", "click OptionsButton", "click clearanceAutopauseToggle", "click fpsCounter" },
            "click BuildingCategorySlot 1", "click BuildingSlot 2", "click 8.5 0 13.5", "hover 8.5 0 13.5", "key V", "click 14.5 0 13.5",
            "key P", "key Space", "click HideButton", "key 4", "wait 25", "show FpsCounter") { }
    }

    public class AutopauseTests : IClassFixture<AutopauseRun>
    {
        readonly AutopauseRun run;
        public AutopauseTests(AutopauseRun run) => this.run = run;

        [Fact]
        public void TheClearanceAutopausesAndVCopiesTheHoveredWorkshop()
        {
            Assert.True(run.Run.code == 0, run.Run.output);
            Assert.Contains("Changing from IdleMode to ConstructionMode", run.After("key V"));
            Assert.Contains("ConstructionCompleted", run.After("click 14.5 0 13.5"));
            Assert.Equal(new[] { 8, 14 }, run.Buildings("workshops").Select(w => (int)w["field"]["x"]).OrderBy(x => x));
            Assert.Contains("[Speed] Change speed to 0\n[CAL] Moved to 1:Clearance", run.After("wait 25"));
        }

        [Fact]
        public void TheAppShowsItsVersionFpsAndPlayTimeAndAFocusedFieldKeepsTheKeys()
        {
            Assert.Contains("Shown VersionText: 1.0.0", run.After("show VersionText"));
            Assert.Matches(@"Shown FpsCounter: \d+", run.After("show FpsCounter"));
            var stats = JObject.Parse(File.ReadAllText(Path.Combine(run.Folder, "MetaSave.save")))["stats"];
            Assert.True((double)stats["timeSpentInGame"] > 0);
            Assert.Contains("Would show external OneLine keyboard", run.After("key P"));
            Assert.DoesNotContain("[Speed]", run.After("key Space"));
        }
    }
}
