/*
 * Decides once, at construction, whether analytics run for real, builds the event sender from that
 * decision and the config's logging flag, and sets Unity's built-in analytics to match. The same
 * sender is passed to three feature modules. It is flushed on demand and disposed when the service
 * is destroyed.
 */
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Services.Analytics;
using UnityEngine;

namespace Rendania.Services
{
    public class AnalyticsService : MetaService, IAnalyticsService
    {
        public IAnalyticsSender Sender { get; }
        public FunnelAnalytics Funnel { get; private set; }
        public VotingAnalytics Voting { get; private set; }
        public MetaEconomyAnalytics MetaEconomy { get; private set; }

        private AnalyticsConfig Config => Settings.analyticsConfig;

        public AnalyticsService()
        {
            // useDebug is the negation of the same decision that SwitchUnityAnalytics applies, so
            // the sender and Unity's analytics are enabled or disabled together.
            Sender = AnalyticsSenderFactory.CreateSender(
                     useDebug: !ShouldAnalyticsBeEnabled(),
                     logEvents: Settings.analyticsConfig.logEvents
                 );

            SwitchUnityAnalytics();
            // Runs after Sender is assigned, because each module's constructor receives it.
            CreateModules();
        }

        private void CreateModules()
        {
            Funnel = new FunnelAnalytics(Sender);
            Voting = new VotingAnalytics(Sender);
            MetaEconomy = new MetaEconomyAnalytics(Sender);
        }

        private void SwitchUnityAnalytics()
        {
            UnityEngine.Analytics.Analytics.enabled = ShouldAnalyticsBeEnabled();
        }

        /// <summary>
        /// The checks run in a fixed order. forceActive wins, even in the editor. Otherwise the
        /// editor always disables analytics. Experimental builds can opt in through config, and
        /// everywhere else debug mode disables them.
        /// </summary>
        private bool ShouldAnalyticsBeEnabled()
        {
            if (Config.forceActive)
                return true;

            if (Application.isEditor)
                return false;

            if (Build.isExperimental && Config.forceActiveExperimentalBuilds)
                return true;

            return !IsDebugMode;
        }

        public void ForceFlush()
        {
            Sender?.ForceFlush();
        }

        public override void OnDestroy()
        {
            Sender.Dispose();
            base.OnDestroy();
        }
    }
}
