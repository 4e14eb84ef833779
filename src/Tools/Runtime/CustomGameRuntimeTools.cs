/*
 * Debug helper that requests the custom game popup by pushing true into the blackboard's request
 * stream.
 */
using Rendania.Services;

namespace Rendania.Tools.Runtime
{
    public class CustomGameRuntimeTools : Serviceable
    {
        public static void ShowPopup()
        {
            WorldBlackboardService.CustomGamePopupRequested.OnNext(true);
        }
    }
}
