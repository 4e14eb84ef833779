// Stand-in for the engine's user reporting plugin (Unity.Cloud.UserReporting.*): the current client and its limits. No
// report service can be reached here, so the client takes no screenshots and sends nothing.
using Unity.Cloud.UserReporting.Client;

namespace Unity.Cloud.UserReporting.Client
{
    public class UserReportingClientConfiguration
    {
        public int FramesPerMeasure { get; set; }
        public int MaximumEventCount { get; set; }
        public int MaximumMeasureCount { get; set; }
        public int MaximumScreenshotCount { get; set; }
    }

    public class UserReportingClient
    {
        public UserReportingClientConfiguration Configuration { get; } = new UserReportingClientConfiguration();

        /// <summary>No screenshots are taken here, so there are none to clear.</summary>
        public void ClearScreenshots()
        {
        }
    }
}

namespace Unity.Cloud.UserReporting.Plugin
{
    public static class UnityUserReporting
    {
        static UserReportingClient currentClient;

        /// <summary>Made on first use with the default configuration.</summary>
        public static UserReportingClient CurrentClient => currentClient ??= new UserReportingClient();
    }
}
