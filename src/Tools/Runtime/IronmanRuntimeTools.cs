/*
 * Console commands that force an Ironman cycle to an end. Both require an Ironman profile. Each
 * sets the cycle year to yearsInCycle and records the seal outcome: a win against the last
 * configured seal, or a loss with no seal. When a WorldController is present, each then reloads
 * the world map.
 */
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Services;
using JetBrains.Annotations;
using QFSW.QC;
using UnityEngine.Assertions;

namespace Rendania.Tools.Runtime
{
    // ReSharper disable once InconsistentNaming
    public class IronmanRuntimeTools : Serviceable
    {
        [Command("ironman.win")]
        private static void WinIronman()
        {
            Assert.IsTrue(IsIronman, "This profile is not for Ironman!");
            // Setting year equal to yearsInCycle puts the cycle at its final year.
            WorldStateService.Cycle.year = WorldStateService.Cycle.yearsInCycle;
            // Records the last seal in Settings.worldSeals as the one attempted.
            WorldStateService.Cycle.sealTried = Settings.worldSeals.Last().Name;
            WorldStateService.Cycle.sealWon = true;
            // The reload is started only when a WorldController exists, and it is not awaited.
            if (WorldController != null)
            {
                Controller.LoadWorldMap().Forget();
            }
        }

        [Command("ironman.loose")]
        private static void LooseIronman()
        {
            Assert.IsTrue(IsIronman, "This profile is not for Ironman!");
            WorldStateService.Cycle.year = WorldStateService.Cycle.yearsInCycle;
            // A loss clears the attempted seal rather than naming one.
            WorldStateService.Cycle.sealTried = null;
            WorldStateService.Cycle.sealWon = false;
            if (WorldController != null)
            {
                Controller.LoadWorldMap().Forget();
            }
        }
    }
}
