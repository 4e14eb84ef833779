/*
 * Filters a list with a text query and hands the matching subset to a callback. The query updates
 * when editing ends in the input field or when the clear button is pressed. Text typed into the
 * field is lowercased and compared with the previous query, and only a changed query runs the
 * filter over the list given to SetUp. Subclasses supply only the name and description to search;
 * ModifiersSearchBar reads both from the modifier's effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Rendania.WorldMap.ConditionsCreator;

namespace Rendania.WorldMap.UI.CustomGames
{
    public abstract class BaseSearchBar<T> : MB
    {
        [Header("Settings")]
        [SerializeField] private bool searchByName = true;
        [SerializeField] private bool searchByDescription = true;

        [SerializeField] private TMP_InputField inputField;
        [SerializeField] private Button clearButton;

        string query;
        List<T> list;
        Action<List<T>> resultCallback;


        protected abstract string GetDisplayName(T element);
        protected abstract string GetDescription(T element);


        private void Start()
        {
            PrepareForInput();
            StartButtons();
        }

        private void StartButtons()
        {
            clearButton.AddCallback(OnClearButtonClicked);
        }

        private void PrepareForInput()
        {
            // onEndEdit fires only when editing finishes, so the list is not refiltered on every
            // keystroke.
            inputField.onEndEdit.AddListener(OnInputChanged);
        }


        public void SetUp(
            List<T> list,
            Action<List<T>> resultCallback
        )
        {
            this.list = list;
            this.resultCallback = resultCallback;
        }

        private void OnInputChanged(string text)
        {
            // The filter is skipped when the lowercased text equals the current query; for
            // example, entering "Fire" after "fire" does nothing.
            if (query == text.ToLower())
                return;
            ExecuteNewQuerry(text);
        }

        private void ExecuteNewQuerry(string text)
        {
            query = text.ToLower();
            Refresh();
        }

        public void Refresh()
        {
            // This reruns the current query over the stored list, so it needs SetUp to have
            // supplied the list and callback first.
            resultCallback(GetQuery());
        }

        private List<T> GetQuery()
        {
            return list.Where(Match).ToList();
        }

        private bool Match(T element)
        {
            // An element passes if either enabled field matches. With both settings off, nothing
            // matches.
            return (searchByName && ContentMatch(GetDisplayName(element)))
                || (searchByDescription && ContentMatch(GetDescription(element)));
        }

        private bool ContentMatch(string displayName)
        {
            // When IsNone holds for the query, every element passes.
            if (query.IsNone())
                return true;

            // Matching works in both directions: the field contains the query, or the query
            // contains the field. For example, the query "fire damage" matches the name "Fire".
            return ContainsOrdinal(displayName, query)
                || ContainsOrdinal(query, displayName);
        }

        private bool ContainsOrdinal(string source, string toCheck)
        {
            // A null source gives a null int?, and a lifted >= 0 comparison on null is false.
            return source?.IndexOf(toCheck, StringComparison.OrdinalIgnoreCase) >= 0;
        }


        private void OnClearButtonClicked()
        {
            // The field is cleared without notifying listeners, and the query is then applied
            // through ExecuteNewQuerry, which skips the equality check. As a result, clearing
            // reruns the filter every time.
            inputField.SetTextWithoutNotify("");
            ExecuteNewQuerry(inputField.text);
        }

        public void ResetSearch()
        {
            OnClearButtonClicked();
        }


        #region Editor

        private void EditorSetUp()
        {
            this.EnsureComponent(inputField, out inputField, "InputField");
            this.EnsureComponent(clearButton, out clearButton, "InputField/ClearButton");
        }

        #endregion
    }

    public class ModifiersSearchBar : BaseSearchBar<ModifierData>
    {
        protected override string GetDisplayName(ModifierData modifier) => Settings.GetEffect(modifier.effect).DisplayName;

        protected override string GetDescription(ModifierData modifier) => Settings.GetEffect(modifier.effect).Description;
    }
}
