using System.Linq;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>
    /// The altar unlocked before embarking, built in a regular game; a reputation point charges it, and in the storm its marker
    /// opens its panel, whose pick is refused while villagers may not pay, then bought with a villager, whose loss the alerts show.
    /// </summary>
    public class AltarRun : RegularGameRun
    {
        public AltarRun() : base(new[] { "meta.grantReward AltarUnlock", "click OptionsButton" },
            "click BuildingCategorySlot 3", "click BuildingSlot 2", "click 8.5 0 13.5", "key Escape", "wait 40",
            "effects.AddEffect Reputation", "wait 86", "click AltarIndicator",
            "click VillagersCheckbox", "click AltarPickButton 1", "click VillagersCheckbox", "click AltarPickButton", "wait 1", "show MonitorsHUDNewsSlot") { }
    }

    public class AltarTests : IClassFixture<AltarRun>
    {
        readonly AltarRun run;
        public AltarTests(AltarRun run) => this.run = run;

        [Fact]
        public void AChargedAltarSellsItsEffectForAVillagerInTheStorm()
        {
            Assert.True(run.Run.code == 0, run.Run.output);
            Assert.Contains("Altar [13] at (8 13) construction finished", run.After("wait 40"));
            Assert.Contains("Show AltarPanel", run.After("click AltarIndicator"));
            Assert.Contains("will die. Reason: Altar_Sacrifice", run.After("click AltarPickButton"));
            Assert.Equal("AltarBlessingEffect", (string)run.Saved["stats"]["altarCornerstonesPicked"].Single());
            Assert.Equal(1, (int)run.Saved["altar"]["lastPickedCharge"]);
        }

        [Fact]
        public void TheSacrificedVillagerShowsInTheAlerts() => Assert.Matches(@"Shown MonitorsHUDNewsSlot: Human \(\w+\) died", run.After("show MonitorsHUDNewsSlot"));

        // with villagers kept back their price is asked in meta currency, which a new profile lacks
        [Fact]
        public void AnEffectThatCantBePaidForIsRefused() => Assert.DoesNotContain("Hide AltarPanel", run.After("click AltarPickButton 1"));
    }
}
