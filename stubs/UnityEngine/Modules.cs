// Stand-in for the engine (UnityEngine.Analytics, GUIUtility): the analytics switch (nothing is sent) and the clipboard.
namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static bool enabled { get; set; } = true;
    }
}

namespace UnityEngine
{
    // the system clipboard of the engine's GUI; kept in memory here
    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }
}
