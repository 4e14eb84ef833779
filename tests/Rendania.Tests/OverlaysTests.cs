using Xunit;

namespace Rendania.Tests
{
    public class OverlaysTests : IClassFixture<ConstructionRun>
    {
        readonly ConstructionRun run;
        public OverlaysTests(ConstructionRun run) => this.run = run;

        [Fact]
        public void TheWoodcuttersButtonMovesWoodcuttersAndHeldKeysAndRaceModeShowOverlays()
        {
            // right puts a villager into the camp, middle takes one off, left takes all off
            Assert.Contains("will change to Woodcutter and will work in building Camp", run.After("click WoodcuttersHUD right"));
            Assert.Matches("Remove one woodcutter\n(.*\n)*.* will leave Camp", run.After("click WoodcuttersHUD middle"));
            Assert.Matches("Remove all woodcutters\n(.*\n)*.* will leave Camp", run.After("click WoodcuttersHUD"));
            // H held shows the workshop's recipes overlay, let go hides it; Tab the deposits' markers
            Assert.Contains("Shown RecipesOverlaysManager: Workshop", run.After("show RecipesOverlaysManager"));
            Assert.Contains("Nothing named WorkshopRecipesOverlay is active.", run.After("show WorkshopRecipesOverlay"));
            Assert.Matches(@"> key Tab down\n(?:(?!> ).*\n)*> show DepositIndicator\nShown DepositIndicator", run.Run.output);
            Assert.Matches(@"> key Tab up\n(?:(?!> ).*\n)*> show DepositIndicator\nNothing named DepositIndicator is active", run.Run.output);
            // race mode: a worker overlay over each building that takes workers
            Assert.Contains("Workshop 0/2", run.After("show WorkersOverlaysManager"));
            // F12 hides the HUD: the calendar's year no longer shows
            Assert.Contains("Shown YearCounter: I", run.After("show YearCounter"));
            Assert.Matches("(?m)^Shown CalendarDisplay: $", run.After("show CalendarDisplay"));
        }
    }
}
