/*
 * Handles the menu's new-game button, which opens the world map. When a save is stored, the player
 * must first confirm through a decision popup.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Menu
{
    public class NewGameButton : MB
    {
        [SerializeField]
        private Button button;

        private void Start()
        {
            button.onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            ShowWorldMap().Forget();
        }

        private async UniTaskVoid ShowWorldMap()
        {
            // The || short-circuits. With no stored save the map loads without a prompt; otherwise
            // it loads only if the popup returns true.
            if (!HasActiveState() || await DecidedToOverrideSave())
                Controller.LoadWorldMap().Forget();
        }

        private async UniTask<bool> DecidedToOverrideSave()
        {
            return await GetDecisionPopup().Show(
                GetText("MenuUI_NewGameConfirmation_Header"),
                GetText("MenuUI_NewGameConfirmation_Description")
            );
        }

        private bool HasActiveState()
        {
            // Any stored save counts here, unlike LoadGameButton, which also requires the
            // active-game flag.
            return GameSaveService.IsSaveStored();
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(button, out button);
        }
    }
}
