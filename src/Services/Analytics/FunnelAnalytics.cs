/*
 * Reports first-time-user funnel steps: menu landing, intro, tutorial phases, skips, demo
 * conversion and tutorial results. FtueEvent and TutorialPhase send an event only the first time
 * they see a given value. Each value is then recorded in the completedFtueEvents or ftueSteps set
 * of the meta analytics state, so later repeats are dropped. Tutorial results, demo conversion and
 * the skip event are sent on every call.
 */
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Tutorial.Model;
using Rendania.WorldMap;

namespace Rendania.Services.Analytics
{
    public class FunnelAnalytics : BaseAnalytics
    {
        const string TutorialStep = "TutorialStep";
        const string Step = "Step";
        const string FTUE = "FTUE";
        public const string Tutorial1Result = "Tutorial1Result";
        public const string Tutorial2Result = "Tutorial2Result";

        public const string MenuLanding = "MenuLanding";
        public const string IntroStart = "IntroStart";
        public const string IntroEnd = "IntroEnd";
        public const string Tutorial1Start = "Tutorial1Start";
        public const string Tutorial1End = "Tutorial1End";
        public const string Tutorial1Finished = "Tutorial1Finished";
        public const string Tutorial2Start = "Tutorial2Start";
        public const string Tutorial2End = "Tutorial2End";
        public const string Tutorial2Finished = "Tutorial2Finished";
        public const string FirstGameStarted = "FirstGameStarted";
        public const string FirstGameFinished = "FirstGameFinished";
        public const string SecondGameStarted = "SecondGameStarted";
        public const string SecondGameFinished = "MenuSecondGameFinishedLanding";

        public const string TutorialOrderFinishedPrefix = "TutorialOrderFinished_";
        public const string DemoLanding = "DemoLanding";
        public const string DemoConversion = "DemoConversion";
        public const string TutorialSkipped = "TutorialSkipped";
        public static string Result = "result";
        MetaAnalyticsState State => Serviceable.MetaStateService.Analytics;


        public FunnelAnalytics(IAnalyticsSender sender) : base(sender) { }


        public void MenuLoaded()
        {
            // MenuLanding is deduplicated like every FtueEvent. Demo builds also record
            // DemoLanding once.
            FtueEvent(MenuLanding);

            if (Serviceable.Build.isDemo)
            {
                FtueEvent(DemoLanding);
            }
        }


        public void IntroStarted() => FtueEvent(IntroStart);
        public void IntroFinished() => FtueEvent(IntroEnd);


        public void TutorialPhase(TutorialPhase step)
        {
            // Each phase is reported at most once; it is added to the set only after its event has
            // been sent.
            if (State.ftueSteps.Contains(step)) return;

            SendEvent(TutorialStep, Step, step.ToString());
            State.ftueSteps.Add(step);
        }


        public void FtueEvent(string ftueEvent)
        {
            if (State.completedFtueEvents.Contains(ftueEvent)) return;

            // All FTUE events share the name FTUE and differ only in their Step value.
            SendEvent(FTUE, Step, ftueEvent);
            State.completedFtueEvents.Add(ftueEvent);
        }


        public void OnTutorialSkipped(TutorialPhase value)
        {
            // The FTUE record of a skip goes out only once, but the TutorialSkipped event with the
            // phase value is sent on every skip.
            FtueEvent(TutorialSkipped);
            SendEvent(TutorialSkipped, Step, value);
        }


        public void OnDemoConverted()
        {
            SendEvent(DemoConversion);
        }


        public void TutorialResult(BiomeModel biome, bool won)
        {
            // The first-tutorial check runs first. A biome that matches neither tutorial sends
            // nothing.
            if (Serviceable.TutorialService.IsFirstTutorial(biome))
            {
                SendTutorialResult(Tutorial1Result, won);
                return;
            }

            if (Serviceable.TutorialService.IsSecondTutorial(biome))
            {
                SendTutorialResult(Tutorial2Result, won);
                return;
            }
        }


        void SendTutorialResult(string eventName, bool result)
        {
            SendEvent(eventName, Result, result);
        }
    }
}
