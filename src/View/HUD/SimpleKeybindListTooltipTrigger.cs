/*
 * Tooltip trigger whose description is descKey formatted with the display string of each listed
 * keybind, passed in array order.
 */
using System.Linq;
using Rendania.Services;
using UnityEngine;

namespace Rendania.View.HUD
{
    [DisallowMultipleComponent]
    public class SimpleKeybindListTooltipTrigger : SimpleTooltipTrigger
    {
        [SerializeField] private KeybindType[] keybinds;

        protected override string GetDesc()
        {
            return GetText(descKey, keybinds.Select(InputService.GetControlDisplayString).ToArray());
        }
    }
}
