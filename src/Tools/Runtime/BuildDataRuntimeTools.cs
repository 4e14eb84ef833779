/*
 * Debug setters that write Build's static debug fields for biome, map and difficulty, each looked
 * up from Settings. ClearDebugs resets all three fields to null.
 */
using Rendania.WorldMap;

namespace Rendania.Tools.Runtime
{
    public class BuildDataRuntimeTools : Services.Serviceable
    {
        public static void SetDebugBiome(string biomeName)
        {
            BiomeModel biome = Settings.GetBiome(biomeName);
            Build.debugBiom = biome;
        }

        public static void SetDebugMap(string mapName)
        {
            Controller.Generator.MapData map = Settings.GetMap(mapName);
            Build.debugMap = map;
        }

        /// <summary>
        /// Despite the name, this overload sets the difficulty by direct index into
        /// Settings.difficulties, so an out-of-range index throws.
        /// </summary>
        public static void SetDebugBiome(int difficultyIndex)
        {
            Build.debugDifficulty = Settings.difficulties[difficultyIndex];
        }

        public static void ClearDebugs()
        {
            Build.debugBiom = null;
            Build.debugMap = null;
            Build.debugDifficulty = null;
        }
    }
}
