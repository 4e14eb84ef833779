/*
 * A single console command that passes an integer amount to HostilityService.AddEffectHostility.
 */
using Rendania.Services;
using JetBrains.Annotations;
using QFSW.QC;

namespace Rendania.Tools.Runtime
{
    public class HostilityRuntimeTools : Serviceable
    {
        [Command("hostility.AddHostility")]
        public static void AddHostility(int amount)
        {
            HostilityService.AddEffectHostility(amount);
        }
    }
}
