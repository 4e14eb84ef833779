/*
 * Shows a modal error message in one of three modes and lets the player start a new game or go to
 * the menu. Show stores the mode, and that stored mode then chooses the header and description
 * keys and whether the new-game button is visible. Both buttons close the popup through Hide. In
 * SavesIO mode, Hide tries again to save the meta, world and game state before deactivating.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Controller
{
    public class ErrorPopup : MB
    {
        [SerializeField]
        private Button newGameButton;

        [SerializeField]
        private Button menuButton;

        [SerializeField]
        private TMPro.TMP_Text header;

        [SerializeField]
        private TMPro.TMP_Text desc;

        private ErrorPopupMode mode;

        private void Start()
        {
            // Listeners are added once here, not in Show, so showing the popup again never
            // registers a second handler.
            StartButtons();
        }

        private void StartButtons()
        {
            newGameButton.onClick.AddListener(NewGameButtonClicked);
            menuButton.onClick.AddListener(ExitButtonClicked);
        }

        public void Show(ErrorPopupMode mode)
        {
            this.mode = mode;
            // Must follow the mode assignment above, because the key getters read the field rather
            // than a parameter.
            SetUpTexts();
            SetUpButtons(mode);
            SetActive(true);
        }

        private void SetUpTexts()
        {
            header.text = GetText(GetHeaderKey());
            desc.text = GetText(GetDescKey());
        }

        /// <summary>
        /// Any mode other than Validation or SavesIO falls through to the generic error key. The
        /// matching header is chosen the same way in GetHeaderKey.
        /// </summary>
        private string GetDescKey()
        {
            switch (mode)
            {
                case ErrorPopupMode.Validation:
                    return "GameUI_ErrorPopup_ValidationRequired_Description";
                case ErrorPopupMode.SavesIO:
                    return "GameUI_SaveFailPopup_Desc";
                default:
                    return "GameUI_ErrorPopup_Description";
            }
        }

        private string GetHeaderKey()
        {
            switch (mode)
            {
                case ErrorPopupMode.Validation:
                    return "GameUI_ErrorPopup_ValidationRequired_Header";
                case ErrorPopupMode.SavesIO:
                    return "GameUI_SaveFailPopup_Header";
                default:
                    return "GameUI_ErrorPopup_Header";
            }
        }

        private void NewGameButtonClicked()
        {
            // The new-game request is made before the world map load starts. The load is
            // fire-and-forget, so Hide runs without waiting for it.
            GameSaveService.RequestNewGame();
            Controller.LoadWorldMap().Forget();
            Hide();
        }

        private void ExitButtonClicked()
        {
            Controller.LoadMenu().Forget();
            Hide();
        }

        private void Hide()
        {
            // A save failure gets one more save attempt whichever button closes it. The new-game
            // button is hidden in that mode, so in practice this happens through the menu button.
            if (mode == ErrorPopupMode.SavesIO)
            {
                TryToSave();
            }

            SetActive(false);
        }

        private void TryToSave()
        {
            try
            {
                // The three saves run in order inside one try, so if one throws, the ones after it
                // are skipped. The exception is logged instead of rethrown, so the popup still
                // hides.
                MetaStateService.SaveState();
                WorldStateService.SaveState();
                GameController.Instance.GameServices.StateService.ForceSaveState();
            }
            catch (System.Exception e)
            {
                Log.Exception(e);
            }
        }

        private void SetUpButtons(ErrorPopupMode mode)
        {
            // When the save itself failed, only the menu exit is offered.
            newGameButton.SetActive(mode != ErrorPopupMode.SavesIO);
        }

        private void EditorSetUp()
        {
            // Each serialized reference is passed with the child path under Content where its
            // object is expected.
            this.EnsureComponent(newGameButton, out newGameButton, "Content/NewGameButton", 0);
            this.EnsureComponent(menuButton, out menuButton, "Content/MenuButton", 0);
            this.EnsureComponent(header, out header, "Content/Header", 0);
            this.EnsureComponent(desc, out desc, "Content/Desc", 0);
        }
    }
}
