/*
 * Global on/off switches for diagnostic output, grouped by game system, read by any code through
 * static fields.
 */
namespace Rendania
{
    public static class DebugModes
    {
        /// <summary>
        /// Only deep logging starts enabled, and these fields are not readonly, so any code can
        /// toggle a mode at runtime.
        /// </summary>
        public static bool DeepLogs = true;
        public static bool Assertions = false;
        public static bool NaturalResources = false;
        public static bool Construction = false;
        public static bool Orders = false;
        public static bool Seasons = false;
        public static bool Cornerstones = false;
        public static bool Relics = false;
        public static bool Goals = false;
        public static bool Daily = false;
        public static bool WorldMap = false;
        public static bool IOException = false;
        public static bool TwitchChatProblems = false;
        public static bool Narration = false;
    }
}
