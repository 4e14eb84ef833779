/*
 * Filters the biome's wildcard blueprints by category and name, then reports the sorted result to
 * the callback registered by SetUp. Start builds the category list, with a null entry at index 0
 * standing for all categories, fills the dropdown with matching labels, and listens for finished
 * edits and dropdown changes. Each change updates query or currentCategory and calls Refresh. Only
 * buildings not yet unlocked in the game but unlocked by meta conditions appear, ordered by
 * category order and then building order. SetUp must run before any Refresh, because Refresh
 * invokes the stored callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
    public class WildcardSearchBar : GameMB
    {
        [SerializeField] TMP_InputField inputField;
        [SerializeField] TMP_Dropdown typeDropdown;
        [SerializeField] Button clearButton;

        string query;
        BuildingCategoryModel currentCategory;
        List<BuildingCategoryModel> categorisCache;
        Action<List<BuildingModel>> resultCallback;

        void Start()
        {
            PrepareCategories();
            PrepareDropdown();
            PrepareForInput();
            StartButtons();
        }

        void StartButtons()
        {
            clearButton.AddCallback(OnClearButtonClicked);
        }

        void PrepareCategories()
        {
            categorisCache = MB.Settings.BuildingCategories
                .Where(bc => bc.isOnHUD)
                .ToList();
            // Inserting null at 0 keeps dropdown indices and list indices aligned, with null used
            // for the All option.
            categorisCache.Insert(0, null);
        }

        void PrepareDropdown() => typeDropdown.options =
            categorisCache
                .Select(bc => new TMP_Dropdown.OptionData(
                    bc == null ? GetText("GameUI_WildcardPopup_All") : bc.displayName.Text))
                .ToList();

        void PrepareForInput()
        {
            inputField.onEndEdit.AddListener(OnInputChanged);
            typeDropdown.onValueChanged.AddListener(OnTypeChanged);
        }

        public void SetUp(Action<List<BuildingModel>> resultCallback)
        {
            this.resultCallback = resultCallback;
            Refresh();
        }

        void OnTypeChanged(int index)
        {
            // Ignores a selection equal to the current one. A null current category maps to index
            // 0, since IndexOf finds the inserted null there.
            if (index == GetCurretnCategoryIndex())
                return;

            currentCategory = categorisCache[index];
            Refresh();
        }

        int GetCurretnCategoryIndex() => categorisCache.IndexOf(currentCategory);

        void OnInputChanged(string text)
        {
            // The lowered text is compared with the stored query, so ending an edit without
            // changing the text causes no extra Refresh.
            if (query == text.ToLower())
                return;

            ExecuteNewQuerry(text);
        }

        void ExecuteNewQuerry(string text)
        {
            query = text.ToLower();
            Refresh();
        }

        public void Refresh() => resultCallback(GetQuery());

        List<BuildingModel> GetQuery() =>
            GameMB.BiomeService.Blueprints.wildcards
                .Select(bc => bc.building)
                .Where(Match)
                .OrderBy(b => b.category.order)
                .ThenBy(b => b.Order)
                .ToList();

        /// <summary>
        /// Counts across all wildcards, ignoring the current category and query.
        /// </summary>
        public int CountBlueprintsLeft() =>
            GameMB.BiomeService.Blueprints.wildcards.Count(b => CanBePicked(b.building));

        bool Match(BuildingModel building) => CanBePicked(building) && CategoryMatch(building) && NameMatch(building.displayName.Text);
        bool CanBePicked(BuildingModel building) => !GameMB.GameContentService.IsUnlocked(building) && MB.MetaConditionsService.IsUnlocked(building);

        bool CategoryMatch(BuildingModel building) =>
            currentCategory == null || building.category == currentCategory;

        bool NameMatch(string displayName)
        {
            if (query.IsNone())
                return true;

            // Case is ignored and the match goes both ways. The query "farm" matches a name
            // containing "farm", and a name that appears inside the query also matches.
            return ContainsOrdinal(displayName, query)
                   || ContainsOrdinal(query, displayName);
        }

        /// <summary>
        /// A null source makes ?. yield null, and null &gt;= 0 is false, so it counts as no match.
        /// </summary>
        bool ContainsOrdinal(string source, string toCheck) =>
            source?.IndexOf(toCheck, StringComparison.OrdinalIgnoreCase) >= 0;

        /// <summary>
        /// Setting the dropdown value raises onValueChanged, but OnTypeChanged then sees the same
        /// index and returns. Setting the text does not raise onEndEdit, so ExecuteNewQuerry runs
        /// the query, and it refreshes even when the text equals the current query.
        /// </summary>
        public void SearchBuilding(string name, BuildingCategoryModel category)
        {
            currentCategory = category;
            typeDropdown.value = GetCurretnCategoryIndex();

            inputField.text = name;
            ExecuteNewQuerry(name);
        }

        void OnClearButtonClicked()
        {
            // Clearing empties the query but keeps the current category.
            SearchBuilding("", currentCategory);
        }

        void EditorSetUp()
        {
            this.EnsureComponent(typeDropdown, out typeDropdown, "TypeDropdown");
            this.EnsureComponent(inputField, out inputField, "InputField");
            this.EnsureComponent(clearButton, out clearButton, "InputField/ClearButton");
        }
    }
}
