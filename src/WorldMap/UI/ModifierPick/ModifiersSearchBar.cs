/*
 * Filters the configured modifiers by text and by positive or negative type, and passes each
 * result list to a callback. SetUp stores the callback and runs a query at once. Later dropdown
 * changes, finished text edits, SearchModifier and the clear button run it again. Only modifiers
 * marked for the world map are returned, with negative effects first (false sorts before true),
 * then ordered by display name.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Rendania.Model;

namespace Rendania.WorldMap.UI.ModifierPick
{
    public class ModifiersSearchBar : GameMB
    {
        /// <summary>
        /// The value order must match the options built in PrepareDropdown, because OnTypeChanged
        /// casts the dropdown index straight to this enum.
        /// </summary>
        public enum SearchType
        {
            All,
            Positive,
            Negative
        }

        [SerializeField] private TMP_InputField inputField;
        [SerializeField] private TMP_Dropdown typeDropdown;
        [SerializeField] private Button clearButton;

        private string query;
        private SearchType currentType;
        private System.Action<List<ModifierModel>> resultCallback;

        private void Start()
        {
            PrepareDropdown();
            PrepareForInput();
            StartButtons();
        }

        private void StartButtons()
        {
            clearButton.AddCallback(OnClearButtonClicked);
        }

        private void PrepareDropdown()
        {
            typeDropdown.options = new List<TMP_Dropdown.OptionData>()
            {
                new TMP_Dropdown.OptionData(GetText("WorldUI_ModifierPickPopup_Type_All")),
                new TMP_Dropdown.OptionData(GetText("WorldUI_ModifierPickPopup_Type_Positive")),
                new TMP_Dropdown.OptionData(GetText("WorldUI_ModifierPickPopup_Type_Negative"))
            };
        }

        private void PrepareForInput()
        {
            // onEndEdit fires when editing finishes, not on each keystroke, so the list updates
            // once per edit.
            inputField.onEndEdit.AddListener(OnInputChanged);
            typeDropdown.onValueChanged.AddListener(OnTypeChanged);
        }

        public void SetUp(System.Action<List<ModifierModel>> resultCallback)
        {
            this.resultCallback = resultCallback;
            Refresh();
        }

        private void OnTypeChanged(int index)
        {
            var newType = (SearchType) index;
            if (newType == currentType)
                return;

            currentType = newType;
            Refresh();
        }

        private void OnInputChanged(string text)
        {
            // Compared lower-cased, so a change only in letter case does not rerun the query.
            if (query == text.ToLower())
            {
                return;
            }

            ExecuteNewQuerry(text);
        }

        private void ExecuteNewQuerry(string text)
        {
            query = text.ToLower();
            Refresh();
        }

        public void Refresh()
        {
            // resultCallback is set only by SetUp, so Refresh relies on SetUp having run first.
            resultCallback(GetQuery());
        }

        private List<ModifierModel> GetQuery()
        {
            return (from modifier in MB.Settings.modifiers
                    where Match(modifier)
                    orderby modifier.effect.IsPositive, modifier.effect.DisplayName
                    select modifier)
                .ToList();
        }

        private bool Match(ModifierModel modifier)
        {
            return modifier.isOnWorldMap && CategoryMatch(modifier) && NameMatch(modifier.effect.DisplayName);
        }

        private bool CategoryMatch(ModifierModel modifier)
        {
            return currentType == SearchType.All ||
                   (modifier.effect.IsPositive == (currentType == SearchType.Positive));
        }

        private bool NameMatch(string displayName)
        {
            // query stays null until the first text edit or SearchModifier call; IsNone gates it
            // before any substring test.
            if (query.IsNone())
            {
                return true;
            }

            // Matching works both ways. For example, the query "fire" matches the name "Fire
            // Storm", and the query "firestorm" matches the name "Fire" because the name is inside
            // the query.
            return ContainsOrdinal(displayName, query) || ContainsOrdinal(query, displayName);
        }

        private bool ContainsOrdinal(string source, string toCheck)
        {
            // A null source makes the lifted comparison null >= 0, which is false, so it counts as
            // no match.
            return source?.IndexOf(toCheck, System.StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public void SearchModifier(string name, SearchType type)
        {
            // currentType is set before the dropdown value. The dropdown's change event then
            // reaches OnTypeChanged with an equal type and returns early, and the single Refresh
            // comes from ExecuteNewQuerry.
            currentType = type;
            typeDropdown.value = (int) type;
            inputField.text = name;
            ExecuteNewQuerry(name);
        }

        private void OnClearButtonClicked()
        {
            // Clearing empties the text but keeps the current type filter.
            SearchModifier("", currentType);
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(typeDropdown, out typeDropdown, "TypeDropdown");
            this.EnsureComponent(inputField, out inputField, "InputField");
            this.EnsureComponent(clearButton, out clearButton, "InputField/ClearButton");
        }
    }
}
