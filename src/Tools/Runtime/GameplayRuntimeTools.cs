/*
 * Console commands that end the current game or save it. They act only through ReputationService
 * and StateService.
 */
using System.Runtime.CompilerServices;
using Cysharp.Threading.Tasks;
using Rendania.Services;
using JetBrains.Annotations;
using QFSW.QC;

namespace Rendania.Tools.Runtime
{
    // ReSharper disable Unity.PreferAddressByIdToGraphicsParams
    public class GameplayRuntimeTools : Serviceable
    {
        [Command("game.win")]
        public static void WinGame()
        {
            // Adds exactly the missing amount. For example, with 20 needed and 14 held, 6 points
            // are added, which brings reputation to the win threshold.
            ReputationService.AddReputationPoints(
                ReputationService.GetReputationToWin() - ReputationService.Reputation.Value,
                ReputationChangeSource.Other, null);
        }

        [Command("game.loose")]
        public static void LooseGame()
        {
            ReputationService.Abandon();
        }

        [Command("game.save")]
        public static void SaveGame()
        {
            // The save task is started and not awaited, so the command returns before saving ends.
            StateService.SaveState().Forget();
        }
    }
}
