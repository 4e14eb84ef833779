/*
 * Shows one stored custom game layout with an editable name, a last modified date and a Save or
 * Load button. SetUp binds a layout, a mode and a callback. The button passes the bound layout to
 * the callback, and a finished name edit is written directly into that layout object.
 */
using System;
using Rendania.Model.State.CustomGames;
using Rendania.View;
using TMPro;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI.CustomGames
{
    public class CustomGameLayoutSlot : MB
    {
        [UnityEngine.SerializeField] private Button button;
        [UnityEngine.SerializeField] private TMP_Text buttonText;
        [UnityEngine.SerializeField] private TMP_Text dateText;
        [UnityEngine.SerializeField] private TMP_Text inputPlaceholder;
        [UnityEngine.SerializeField] private TMP_InputField nameInput;

        private bool isSave;
        private CustomGameLayout layout;
        private Action<CustomGameLayout> callback;

        private void Start()
        {
            StartButtons();
            StartInputField();
        }

        private void StartButtons()
        {
            button.AddCallback(OnClick);
        }

        private void StartInputField()
        {
            nameInput.onEndEdit.AddListener(RenameProfile);
        }

        public void SetUp(CustomGameLayout layout, bool isSave, Action<CustomGameLayout> callback)
        {
            this.layout = layout;
            this.isSave = isSave;
            this.callback = callback;

            SetUpName();
            SetUpDate();
            SetUpButtonText();
            SetUpButton();
        }

        private void SetUpName()
        {
            nameInput.text = layout.name;
            inputPlaceholder.text = GetText("WorldUI_CustomGamesLayout_NamePlaceholder");
        }

        private void SetUpDate()
        {
            dateText.text = GetText("WorldUI_CustomGamesLayout_LastModified", GetlastModifiedSlot());
        }

        private string GetlastModifiedSlot()
        {
            // A lastChange of zero is shown as a dash instead of a date.
            if (layout.lastChange == 0)
            {
                return "-";
            }
            
            // lastChange holds milliseconds, which are converted to local time before formatting.
            return RichTextService.FormatDate(TimeService.MsToLocalDateTime(layout.lastChange), "dd MMM yyy HH':'mm");
        }

        private void SetUpButtonText()
        {
            buttonText.text = GetText(isSave ? "WorldUI_CustomGames_Save" : "WorldUI_CustomGames_Load");
        }

        private void RenameProfile(string input)
        {
            // Ending an edit without changing the text lands here and changes nothing.
            if (input == layout.name)
            {
                return;
            }

            // Input that IsNone flags is rejected, and the field shows the layout's current name
            // again.
            if (input.IsNone())
            {
                nameInput.text = layout.name;
                return;
            }

            // Only the in-memory layout object is renamed; this slot makes no save call.
            layout.name = input;
        }

        private void SetUpButton()
        {
            button.interactable = ShouldBeButtonActive();
        }

        private bool ShouldBeButtonActive()
        {
            // In load mode, a layout with lastChange of zero cannot be clicked; in save mode,
            // every slot can.
            return isSave || layout.lastChange > 0;
        }

        private void OnClick() => callback(layout);

        private void EditorSetUp()
        {
            this.EnsureComponent(button, out button, "Button");
            this.EnsureComponent(dateText, out dateText, "Date");
            this.EnsureComponent(nameInput, out nameInput, "Name");
            this.EnsureComponent(inputPlaceholder, out inputPlaceholder, "Name/TextArea/Placeholder");
        }
    }
}
