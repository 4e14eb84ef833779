/*
 * Gives a remote tooltip trigger a fixed header and a description formatted with the name of one
 * mouse button.
 */
using UnityEngine;

namespace Rendania.View.HUD
{
    public class SimpleTooltipMouseButtonHelper : MB
    {
        [LocalizationString]
        [SerializeField] private string header;
        [LocalizationString]
        [SerializeField] private string desc;
        [SerializeField] private int    mouseButtonIndex;
        [SerializeField] private SimpleTooltipRemoteTrigger trigger;

        private void Start()
        {
            trigger.SetUp(GetHeader, GetDesc);
        }

        private string GetHeader()
        {
            // A header key that fails IsNotNone gives null, which leads to the description-only
            // layout.
            return header.IsNotNone() ? GetText(header) : null;
        }

        private string GetDesc()
        {
            return GetText(desc, GetInputName());
        }

        private string GetInputName()
        {
            // Index 2 is the middle button and 1 the right; 0 and every other value, such as 3 or
            // -1, fall back to the left button.
            switch (mouseButtonIndex) {
                case 2:
                    return InputService.GetMMBText();
                case 1:
                    return InputService.GetRMBText();
                default:
                    return InputService.GetLMBText();
            } 
        }
        
        private void EditorSetUp()
        {
            this.EnsureComponent(trigger, out trigger);
        }
    }
}
