using System;
using System.IO;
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
            int At(string text, int from = 0) => output.IndexOf(text, from, StringComparison.Ordinal);
            var end = At("[TUT] Progress to Tut1End");
            Assert.True(end > At("[TUT] Progress to Wood") && At("[TUT] Progress to Wood") > At("[TUT] Progress to Reputation"), output);
            var back = At("> click MenuButton", end);
            Assert.True(back > end, output);
            Assert.True(At("Loaded: world services", back) > back, output);
            Assert.True(At("[Gen] Biom: Biome2", back) > back, output);
            Assert.True(At("[TUT] Progress to Tut2Input", back) > back, output);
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
            Assert.True(code == 0 && output.IndexOf("[TUT] Progress to Tut4End") > output.IndexOf("[TUT] Progress to BlightrotGrowth"), output);
        }
    }
}
