/*
 * Copies a fixed serialized string to the system clipboard on each click of the button; the click
 * callback is registered once in Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
    public class CopyTextButton : MB
    {
        [SerializeField] private Button button;
        [SerializeField] string toCopy;
        
        void Start()
        {
            button.AddCallback(Copy);
        }

        private void Copy()
        {
            GUIUtility.systemCopyBuffer = toCopy;
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(button, out button);
        }
    }
}
