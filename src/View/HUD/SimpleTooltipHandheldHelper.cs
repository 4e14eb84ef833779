/*
 * Supplies a remote tooltip trigger with header and description keys that differ between gamepad
 * and regular input.
 */
using UnityEngine;

namespace Rendania.View.HUD
{
    public class SimpleTooltipHandheldHelper : MB
    {
        [LocalizationString]
        [SerializeField] private string regularHeader;
        [LocalizationString]
        [SerializeField] private string handheldHeader;
        [LocalizationString]
        [SerializeField] private string regularDesc;
        [LocalizationString]
        [SerializeField] private string handheldDesc;
        [SerializeField] private SimpleTooltipRemoteTrigger trigger;

        private void Start()
        {
            // Passes methods rather than strings, so the gamepad check runs each time the tooltip
            // opens.
            trigger.SetUp(GetHeader, GetDesc);
        }

        private string GetHeader() 
        {
            // A key that fails IsNotNone yields null, and a null header makes the tooltip use its
            // description-only layout.
            if (InputService.IsGamepad.Value)
                return handheldHeader.IsNotNone() ? GetText(handheldHeader) : null;

            return regularHeader.IsNotNone() ? GetText(regularHeader) : null;
        }

        private string GetDesc()
        {
            if (InputService.IsGamepad.Value)
                return handheldDesc.IsNotNone() ? GetText(handheldDesc) : null;

            // Same choice as for the header: gamepad uses handheldDesc, anything else regularDesc.
            return regularDesc.IsNotNone() ? GetText(regularDesc) : null;
        }
        
        private void EditorSetUp()
        {
            this.EnsureComponent(trigger, out trigger);
        }
    }
}
