/*
 * Tooltip trigger whose description is descKey formatted with the display string of one configured
 * keybind.
 */
using Rendania.Services;
using UnityEngine;

namespace Rendania.View.HUD
{
    [DisallowMultipleComponent]
    public class SimpleKeybindTooltipTrigger : SimpleTooltipTrigger
    {
        [SerializeField] private KeybindType keybind;

        protected override string GetDesc()
        {
            return GetText(descKey, InputService.GetControlDisplayString(keybind));
        }
    }
}
