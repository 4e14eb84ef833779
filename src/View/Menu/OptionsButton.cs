/*
 * Opens the options popup from the menu button.
 */
using Rendania.View.Popups.GameMenu;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Menu
{
    public class OptionsButton : MB
    {
        [SerializeField]
        private Button button;
        [SerializeField]
        private OptionsPopup popup;

        private void Start()
        {
            button.onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            // Passes an empty callback. The flag is true while the main tutorial is not finished.
            popup.Show(() => { }, !TutorialService.IsMainFinished());
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(button, out button);
        }
    }
}
