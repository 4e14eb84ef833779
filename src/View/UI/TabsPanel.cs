/*
 * Keeps exactly one of its tab buttons picked: each button reports clicks back here, the old tab
 * is unpicked and the new one picked, and the first button is picked at start.
 */
using Rendania.Model;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rendania.View.UI
{
    public class TabsPanel : MB
    {
        [SerializeField] private TabsButton[] buttons;

        private TabsButton current;

        private void Start()
        {
            SetUpButtons();
        }

        private void SetUpButtons()
        {
            foreach (var button in buttons)
            {
                button.SetUp(OnButtonClicked);
            }

            // First throws on an empty array, so the panel needs at least one button.
            OnButtonClicked(buttons.First());
        }

        private void OnButtonClicked(TabsButton button)
        {
            // Clicking the already picked tab does nothing; on the first call current is null, so
            // only Pick runs.
            if (button == current)
                return;

            current?.Unpick();
            current = button;
            current?.Pick();
        }

        private void EditorSetUp()
        {
            this.EnsureArray(buttons, out buttons);
        }
    }
}
