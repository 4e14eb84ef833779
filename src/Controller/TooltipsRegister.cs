/*
 * When enabled, collects every ITooltip under this object, inactive ones included, and registers
 * each with the tooltips service. When disabled, it unregisters the same cached array.
 */
using UnityEngine;

namespace Rendania.Controller
{
    public class TooltipsRegister : MB
    {
        private ITooltip[] tooltips;

        void OnEnable()
        {
            // The array is rebuilt on each enable, so children added while the object was disabled
            // are picked up.
            tooltips = GetComponentsInChildren<ITooltip>(true);

            foreach (var tooltip in tooltips)
            {
                MB.TooltipsService.Register(tooltip);
            }
        }

        void OnDisable()
        {
            Log.Info("[Quit] OnDisable - Tooltips Register");
            foreach (var tooltip in tooltips)
            {
                MB.TooltipsService.Unregister(tooltip);
            }
            Log.Info("[Quit] OnDisable - Tooltips Register - Completed");
        }
    }
}
