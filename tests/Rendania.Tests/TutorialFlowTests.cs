/*
 * Each fact starts the host in a fresh temporary folder with a scripted command list and then
 * checks the printed log. Order is checked by comparing IndexOf positions of tutorial progress and
 * generation markers. The folder is removed right after the run, since only the returned exit code
 * and output are needed.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Rendania.Tests
{
    /// <summary>A new profile follows tutorial 1 through its texts, wins it, and the world map starts tutorial 2.</summary>
    public class TutorialFlowTests
    {
        [Fact]
        public void FinishingTutorialOneGoesBackToTheWorldMapWhichStartsTutorialTwo()
        {
            var folder = Directory.CreateTempSubdirectory("rendania-tutflow-").FullName;
            var (code, output) = HostRun.Start(folder, "click NewGameButton", "wait 2", "key Escape", "wait 4",
                "click TutorialContinue", "wait 3", "click TutorialContinue", "wait 2", "click ReputationRewardButton",
                "click BlueprintButton", "wait 4", "click TutorialContinue",
                "game.win", "click MenuButton", "wait 1");
            Directory.Delete(folder, true);

            Assert.Equal(0, code);
            // Ordinal search from an optional start index; a missing text gives -1, which fails
            // any "greater than" check against a found position.
            int At(string text, int from = 0) => output.IndexOf(text, from, StringComparison.Ordinal);
            var end = At("[TUT] Progress to Tut1End");
            Assert.True(end > At("[TUT] Progress to Wood") && At("[TUT] Progress to Wood") > At("[TUT] Progress to Reputation"), output);
            // The search starts at the Tut1End marker, so this finds the menu click that comes
            // after tutorial 1 ended.
            var back = At("> click MenuButton", end);
            Assert.True(back > end, output);
            // These searches start at the menu click, so they only count world loading, Biome2
            // generation and the tutorial 2 input that happen after returning.
            Assert.True(At("Loaded: world services", back) > back, output);
            Assert.True(At("[Gen] Biom: Biome2", back) > back, output);
            Assert.True(At("[TUT] Progress to Tut2Input", back) > back, output);
        }

        /// <summary>A new profile plays tutorials 1 and 2 and the world tutorial that follows, starts tutorial 3 from the
        /// tutorials HUD that it opens, and tutorial 3's win unlocks tutorial 4's slot.</summary>
        [Fact]
        public void TutorialTwoLeadsToTheWorldTutorialThenTutorialThreeWhoseWinUnlocksTutorialFour()
        {
            var folder = Directory.CreateTempSubdirectory("rendania-tut234-").FullName;
            // Texts(n) repeats a 20-unit wait and a Continue click n times, each ending in '|';
            // for example Texts(2) gives "wait 20|click TutorialContinue|wait 20|click
            // TutorialContinue|". The trailing separator makes the next concatenated piece start a
            // new command.
            string Texts(int n) => string.Concat(Enumerable.Repeat("wait 20|click TutorialContinue|", n));
            // The whole script is one string split on '|', and the resulting array is passed as
            // the command list.
            var (code, output) = HostRun.Start(folder, ("click NewGameButton|wait 2|key Escape|" + Texts(2)
                + "wait 2|click ReputationRewardButton|click BlueprintButton|" + Texts(1) + "game.win|click MenuButton|key Space|"
                + Texts(6) + "game.win|click MenuButton|" + Texts(1) + "wait 3|click 0 0 0|wait 3|click CapitalUpgradesPopupButton|"
                + "click CapitalUpgradeSlot|click UnlockButton|click CloseButton|click CapitalCloseButton|" + Texts(1)
                + "wait 3|click FinishButton|click CycleEndConfirm|" + Texts(1) + "wait 6|click 0 2.148 0|" + Texts(4)
                + "click CancelButton|click Tutorial3|click ConfirmButton|key Space|" + Texts(6)
                + "game.win|click MenuButton|click Tutorial4|click ConfirmButton").Split('|'));
            Directory.Delete(folder, true);

            // The positions of six markers in the order they are expected to appear.
            var at = new[] { "Progress to Tut2End", "Progress to WorldEnd", "Biom: Biome3", "Progress to Tut3End", "Biom: Biome4", "Progress to Tut4Input" }
                .Select(text => output.IndexOf(text, StringComparison.Ordinal)).ToArray();
            // at[0] > 0 requires the first marker to be found, and the Zip of the array with
            // itself shifted by one requires every position to exceed the one before. A missing
            // later marker (-1) therefore fails: for example, positions 100, -1 break the pair
            // check.
            Assert.True(code == 0 && at[0] > 0 && at.Zip(at.Skip(1)).All(p => p.First < p.Second), output);
        }

        /// <summary>Tutorial 4, started from the world map's tutorials once rainpunk is granted, grows its cysts on the workshop and ends.</summary>
        [Fact]
        public void TutorialFourRunsPastItsBlightToItsEnd()
        {
            var folder = Directory.CreateTempSubdirectory("rendania-tut4-").FullName;
            var (code, output) = HostRun.Start(folder, "meta.grantReward RainpunkReward", "click OptionsButton", "click SkipTutorial", "click ConfirmButton", "click OptionsClose",
                "click NewGameButton", "click TutorialsButton", "click Tutorial4", "click ConfirmButton", "key Space", "wait 5", "click TutorialContinue", "wait 3", "click UnlockButton",
                "wait 5", "click TutorialContinue", "wait 5", "click TutorialContinue", "wait 6", "click TutorialContinue", "wait 8", "click TutorialContinue");
            Directory.Delete(folder, true);
            // Both markers must appear, and the tutorial 4 end must come after the blight growth
            // step.
            Assert.True(code == 0 && output.IndexOf("[TUT] Progress to Tut4End") > output.IndexOf("[TUT] Progress to BlightrotGrowth"), output);
        }
    }
}
