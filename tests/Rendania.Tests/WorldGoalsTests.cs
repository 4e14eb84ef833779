using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>
    /// A returning player with the goals unlocked tracks the first goal in the capital's goals popup: the world map's HUD
    /// lists it, hides it while the embark screen of the field at 1.86 0 0 is open and lists it again once that closes;
    /// untracked, the list is empty.
    /// </summary>
    public class WorldGoalsTests
    {
        [Fact]
        public void TheWorldMapListsTheTrackedGoalAndHidesItWhileAFieldIsPicked()
        {
            var folder = Directory.CreateTempSubdirectory("rendania-worldgoals-").FullName;
            var (code, output) = HostRun.Start(folder, "meta.grantReward GoalsUnlock", "click OptionsButton", "click SkipTutorial", "click ConfirmButton",
                "click OptionsClose", "click NewGameButton", "click CapitalGoalsButton", "click TrackToggle", "click HideButton", "show GoalsHUD",
                "click 1.86 0 0", "wait 1", "show GoalsHUD", "click CancelButton", "show GoalsHUD",
                "click CapitalGoalsButton", "click TrackToggle", "click HideButton", "show GoalsHUD");
            Directory.Delete(folder, true);
            var shown = Regex.Matches(output, @"> show GoalsHUD\n(.*)");

            Assert.True(code == 0, output);
            Assert.Equal(new[] { "Shown GoalsHUD: Finish a settlement. (0/1)", "Nothing named GoalsHUD is active.",
                "Shown GoalsHUD: Finish a settlement. (0/1)", "Shown GoalsHUD: " }, shown.Select(m => m.Groups[1].Value.TrimEnd('\r')));
        }
    }
}
