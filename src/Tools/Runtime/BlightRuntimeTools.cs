/*
 * Debug helper that adds the given number of cysts to the main hearth through BlightService.
 */
using Rendania.Buildings;
using Rendania.Services;

namespace Rendania.Tools.Runtime
{
    public class BlightRuntimeTools : Serviceable
    {
        public static void AddBlight(int amount)
        {
            BlightService.AddCysts(BuildingsService.GetMainHearth(), amount);
        }
    }
}
