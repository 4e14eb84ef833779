// Stand-in for the engine's user reporting plugin (Unity.Cloud.UserReporting.*): the current client, its limits and the
// reports it makes. No report service can be reached here, so the client takes no screenshots and a report that is
// sent is written to a file instead: <persistentDataPath>/UserReports/<identifier>.json.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Unity.Cloud.UserReporting.Client;
using UnityEngine;

namespace Unity.Cloud.UserReporting
{
    public class UserReportEvent
    {
        public string Level { get; set; }
        public string Message { get; set; }
        public DateTime Timestamp { get; set; }
    }

    public class UserReport
    {
        public string Identifier { get; set; }
        public DateTime CreatedAt { get; set; }
        public string Summary { get; set; }
        public string Description { get; set; }
        public Dictionary<string, string> DeviceMetadata { get; set; }
        public List<UserReportEvent> Events { get; set; }
    }
}

namespace Unity.Cloud.UserReporting.Client
{
    public class UserReportingClientConfiguration
    {
        public int FramesPerMeasure { get; set; }
        public int MaximumEventCount { get; set; } = 100;
        public int MaximumMeasureCount { get; set; }
        public int MaximumScreenshotCount { get; set; }
    }

    public class UserReportingClient
    {
        readonly Queue<UserReportEvent> events = new Queue<UserReportEvent>();

        public UserReportingClientConfiguration Configuration { get; } = new UserReportingClientConfiguration();

        /// <summary>From its making on, the client keeps the latest log messages, up to the configured count.</summary>
        public UserReportingClient()
        {
            Application.logMessageReceived += (message, stack, type) =>
            {
                events.Enqueue(new UserReportEvent { Level = type.ToString(), Message = message, Timestamp = DateTime.UtcNow });
                while (events.Count > Math.Max(0, Configuration.MaximumEventCount)) events.Dequeue();
            };
        }

        /// <summary>No screenshots are taken here, so there are none to clear.</summary>
        public void ClearScreenshots()
        {
        }

        /// <summary>A report of the device and the log kept so far; the form adds the player's words.</summary>
        public UserReport CreateUserReport() => new UserReport
        {
            Identifier = Guid.NewGuid().ToString(),
            CreatedAt = DateTime.UtcNow,
            DeviceMetadata = new Dictionary<string, string>
            {
                ["Version"] = Application.version,
                ["Platform"] = Application.platform.ToString(),
                ["OperatingSystem"] = SystemInfo.operatingSystem,
                ["DeviceModel"] = SystemInfo.deviceModel,
            },
            Events = new List<UserReportEvent>(events),
        };

        /// <summary>Writes the report where the service would have received it; returns the file's path.</summary>
        public string SendUserReport(UserReport report)
        {
            var folder = Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "UserReports")).FullName;
            var path = Path.Combine(folder, report.Identifier + ".json");
            File.WriteAllText(path, JsonConvert.SerializeObject(report, Formatting.Indented));
            Debug.Log("User report sent: " + path);
            return path;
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
