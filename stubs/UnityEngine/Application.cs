// Stand-in for the engine (UnityEngine): the application and its surroundings (screen, quality, cursor, system).
// persistentDataPath and version have setters here so that host/ can set them; Quit ends the run of frames,
// OpenURL prints the address and, as a browser would, loads a page of this machine (localhost), following its
// redirects there (e.g. a login page that sends the browser back to the game's own listener); frames keep pace with
// real time while it loads, as they do for a web request. The screen and quality settings are plain holders: nothing is shown.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, PS4 = 25, XboxOne = 27, Switch = 32, GameCoreXboxSeries = 36,
        GameCoreXboxOne = 37, PS5 = 38
    }

    public enum StackTraceLogType { None, ScriptOnly, Full }

    public static class Application
    {
        static string s_PersistentDataPath;
        static readonly Dictionary<LogType, StackTraceLogType> s_StackTraceTypes = new Dictionary<LogType, StackTraceLogType>();

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event Action quitting;

        public static string persistentDataPath
        {
            // Unity uses a folder per company and product; here the default is a fixed folder
            // under the temporary directory, unless host/ sets another.
            get => s_PersistentDataPath ??= Path.Combine(Path.GetTempPath(), "Rendania");
            set => s_PersistentDataPath = value;
        }
        public static string dataPath => AppContext.BaseDirectory;
        public static string version { get; set; } = "1.0.0";
        /// <summary>
        /// Only the three desktop players are reported, and isEditor is always false.
        /// </summary>
        public static RuntimePlatform platform =>
            OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isFocused { get; internal set; } = true;
        public static int targetFrameRate { get; set; } = -1;

        public static void SetStackTraceLogType(LogType logType, StackTraceLogType stackTraceType) => s_StackTraceTypes[logType] = stackTraceType;

        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || !uri.IsLoopback) return;
            var browsing = Browse(uri);
            new AsyncOperation().Schedule(() => browsing.Wait(TimeSpan.FromSeconds(Time.Step)));
        }

        static async System.Threading.Tasks.Task Browse(Uri uri)
        {
            using var browser = new System.Net.Http.HttpClient(new System.Net.Http.HttpClientHandler { AllowAutoRedirect = false })
                { Timeout = TimeSpan.FromSeconds(30) };
            try
            {
                // A browser would follow a redirect to any host; here loading stops after ten
                // hops, or at the first address off this machine, which is never fetched.
                for (int hops = 0; hops < 10 && uri.IsLoopback; hops++)
                {
                    using var page = await browser.GetAsync(uri).ConfigureAwait(false);
                    if (page.Headers.Location == null) return;
                    uri = new Uri(uri, page.Headers.Location);
                }
            }
            catch (Exception e) { Console.WriteLine($"OpenURL: {uri} failed: {e.Message}"); }
        }

        public static void Quit() => Quit(0);
        public static void Quit(int exitCode)
        {
            if (Engine.HasQuit) return;
            Engine.HasQuit = true;
            ExitCode = exitCode;
            Lifecycle.Broadcast("OnApplicationQuit", null);
            quitting?.Invoke();
            PlayerPrefs.Save();
        }

        /// <summary>The code given to Quit, for host/ to end its process with.</summary>
        public static int ExitCode { get; private set; }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public static class Screen
    {
        static readonly Resolution[] s_Resolutions =
        {
            Res(1280, 720), Res(1600, 900), Res(1920, 1080), Res(2560, 1440)
        };
        static Resolution Res(int w, int h) => new Resolution { width = w, height = h, refreshRate = 60 };

        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static float dpi => 96f;
        public static Resolution[] resolutions => (Resolution[])s_Resolutions.Clone();
        public static Resolution currentResolution => Res(width, height);

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            // The change takes effect at once and the mode is ignored; Unity applies a new
            // resolution at the end of the frame.
            Screen.width = width;
            Screen.height = height;
        }
    }

    public enum ShadowQuality { Disable, HardOnly, All }

    public static class QualitySettings
    {
        static int s_Level = 2;
        public static string[] names => new[] { "Low", "Medium", "High" };
        public static int vSyncCount { get; set; } = 1;
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
        public static void SetQualityLevel(int index) => SetQualityLevel(index, true);
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => s_Level = Math.Clamp(index, 0, names.Length - 1);
    }

    public enum CursorLockMode { None, Locked, Confined }
    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    public static class SystemInfo
    {
        public static bool supportsComputeShaders => false;
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static string graphicsDeviceName => "none";
        public static string deviceModel => Environment.MachineName;
    }
}
