/*
 * Filters recipes for the recipes popup and hands them to a callback as a dictionary keyed by good
 * name. The query text, search type (by produced good or by ingredient), category and show-all
 * flag are held as state, and a change to any of them calls Refresh, which rebuilds the whole
 * result. For each good that passes the category and name filters, recipes of placed workshops and
 * workshop construction sites are added first. Recipes of workshop types with no such instance are
 * added after them, when the type is unlocked or show-all is on. SetUp must run before any
 * Refresh, because Refresh calls resultCallback directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.MVC;
using Rendania.Services;
using Rendania.View.HUD;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.View.Popups.Recipes
{
    public class RecipesSearchBar : GameMB
    {
        [SerializeField] TMP_InputField inputField;
        [SerializeField] RecipesSearchTypeToggle typeToggle;
        [SerializeField] ToggleButton allToggle;
        [SerializeField] Button clearButton;

        /// <summary>
        /// Lower-cased text of the last executed query.
        /// </summary>
        string query;
        bool showAll;
        SearchType type;
        GoodCategoryModel currentCategory;
        Action<Dictionary<string, List<RecipeData>>> resultCallback;
        /// <summary>
        /// Workshop models that have a placed or under-construction instance. It is rebuilt during
        /// each query so that those types are not listed again as unplaced entries.
        /// </summary>
        HashSet<WorkshopModel> constructedCache = new();

        /// <summary>
        /// Placed workshops only. Construction sites are added in GetAllWorkshops.
        /// </summary>
        IEnumerable<Workshop> Workshops => GameMB.BuildingsService.Workshops.Values;

        void Start()
        {
            PrepareForInput();
            StartButtons();
        }

        /// <summary>
        /// Runs only when the client's auto-focus preference is on. The select happens after
        /// awaiting a yield bound to this object's destroy token.
        /// </summary>
        void OnEnable()
        {
            SeelectInputField().Forget();
        }

        void OnDisable()
        {
            // The UI selection is cleared only while the game is active.
            if (IsGameActive)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
        }

        async UniTask SeelectInputField()
        {
            if (!MB.ClientPrefsService.TextboxAutoFocus.Value)
            {
                return;
            }

            await Tasks.Yield(GetDestroyToken());
            inputField.Select();
        }

        void StartButtons()
        {
            clearButton.AddCallback(OnClearButtonClicked);
        }

        void PrepareForInput()
        {
            // Filtering runs on onEndEdit, so it happens when editing ends and not on every
            // keystroke.
            inputField.onEndEdit.AddListener(OnInputChanged);
            SetUpAllToggle();
            SetUpTypeToggle();
        }

        void SetUpAllToggle()
        {
            allToggle.SetUp(false, OnAllToggleClicked);
        }

        void SetUpTypeToggle()
        {
            typeToggle.SetUp(type, OnTypeChanged);
        }

        public void SetUp(Action<Dictionary<string, List<RecipeData>>> resultCallback)
        {
            this.resultCallback = resultCallback;
            Refresh();
        }

        public void SetCategory(GoodCategoryModel category)
        {
            currentCategory = category;
            Refresh();
        }

        void OnTypeChanged(SearchType type)
        {
            if (this.type == type)
            {
                return;
            }

            this.type = type;
            Refresh();
        }

        void OnInputChanged(string text)
        {
            // The comparison is lower-cased, so typing 'Wood' after 'wood' causes no refresh.
            if (query == text.ToLower())
            {
                return;
            }

            ExecuteNewQuerry(text);
        }

        void ExecuteNewQuerry(string text)
        {
            query = text.ToLower();
            Refresh();
        }

        public void Refresh()
        {
            resultCallback(GetQuery());
        }

        Dictionary<string, List<RecipeData>> GetQuery()
        {
            switch (type)
            {
                case SearchType.Result:
                    return GetResultQuery();
                case SearchType.Ingredient:
                    return GetIngredientsQuery();
                default:
                    // Only Result and Ingredient are handled. Any other value throws.
                    throw new NotImplementedException(type.ToString());
            }
        }

        Dictionary<string, List<RecipeData>> GetResultQuery()
        {
            return GetQuery(IsProducing);
        }

        Dictionary<string, List<RecipeData>> GetIngredientsQuery()
        {
            return GetQuery(HasIngredient);
        }

        Dictionary<string, List<RecipeData>> GetQuery(Func<WorkshopRecipeModel, GoodModel, bool> check)
        {
            Dictionary<string, List<RecipeData>> result = new();
            // Cleared once per query, not once per good. The first good's pass fills it with every
            // constructed workshop type, and later goods reuse the same set.
            constructedCache.Clear();

            foreach (GoodModel good in MB.Settings.Goods.Where(Match))
            {
                // Order matters here: the constructed pass fills constructedCache, which the
                // unconstructed pass reads to skip types already covered.
                AddConstructedWorkshops(check, result, good);
                AddUnconstructedWorkshops(check, result, good);
            }

            return result;
        }

        void AddConstructedWorkshops(Func<WorkshopRecipeModel, GoodModel, bool> check, Dictionary<string, List<RecipeData>> result, GoodModel good)
        {
            foreach (Workshop workshop in GetAllWorkshops())
            {
                if (!constructedCache.Contains(workshop.model))
                {
                    constructedCache.Add(workshop.model);
                }
                
                // Every recipe state of each workshop is checked. A good's key is created only
                // when its first matching recipe is found, so goods with no match are absent from
                // the result.
                foreach (WorkshopRecipeState recipeState in workshop.state.recipes)
                {
                    WorkshopRecipeModel recipe = MB.Settings.GetWorkshopRecipe(recipeState.model);
                    if (check(recipe, good))
                    {

                        if (!result.ContainsKey(good.Name))
                        {
                            result.Add(good.Name, new List<RecipeData>());
                        }

                        result[good.Name].Add(new RecipeData(workshop, recipe, recipeState));
                    }
                }
            }
        }

        IEnumerable<Workshop> GetAllWorkshops()
        {
            // Placed workshops plus construction sites that are Workshops, so a workshop still
            // being built counts as constructed and carries its recipe state.
            return Workshops.Concat(GameMB.BuildingsService.Constructions.Values.OfType<Workshop>());
        }

        void AddUnconstructedWorkshops(Func<WorkshopRecipeModel, GoodModel, bool> check, Dictionary<string, List<RecipeData>> result, GoodModel good)
        {
            foreach (WorkshopModel workshop in MB.Settings.workshops)
            {
                // A workshop type that has any instance is skipped here, because its recipes were
                // already listed with real state above.
                if (!constructedCache.Contains(workshop) && IsUnlocked(workshop))
                {
                    foreach (var recipeName in GameMB.RecipesService.GetRecipesFor(workshop.Name))
                    {
                        WorkshopRecipeModel recipe = MB.Settings.GetWorkshopRecipe(recipeName);
                        if (check(recipe, good))
                        {
                            if (!result.ContainsKey(good.Name))
                            {
                                result.Add(good.Name, new List<RecipeData>());
                            }

                            result[good.Name].Add(new RecipeData(workshop, recipe));
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// With showAll on, every workshop type passes regardless of its unlock state.
        /// </summary>
        bool IsUnlocked(BuildingModel building) => showAll || GameMB.GameContentService.IsUnlocked(building);

        bool IsProducing(WorkshopRecipeModel model, GoodModel good)
        {
            return model.producedGood.good == good;
        }

        bool HasIngredient(WorkshopRecipeModel model, GoodModel good)
        {
            // Any good in any required set counts. A recipe whose set accepts either wood or
            // planks matches a search for either one.
            return model.requiredGoods.Any(set =>
                set.goods.Any(gRef => gRef.good == good));
        }

        bool Match(GoodModel good)
        {
            return CategoryMatch(good) && NameMatch(good.displayName.Text);
        }

        bool CategoryMatch(GoodModel good)
        {
            return currentCategory == null || good.category == currentCategory;
        }

        bool NameMatch(string displayName)
        {
            // With no query text, no name filtering is applied and the category filter alone
            // decides.
            if (query.IsNone())
            {
                return true;
            }

            // Matching works in both directions. Query 'wood' matches the good 'Wood', and query
            // 'planks of wood' also matches 'Wood', because that name is inside the query.
            return
                ContainsOrdinal(displayName, query) ||
                ContainsOrdinal(query, displayName);
        }

        bool ContainsOrdinal(string source, string toCheck)
        {
            // A null source gives a null index, and null >= 0 is false, so a missing name never
            // matches.
            return source?.IndexOf(toCheck, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        void OnAllToggleClicked(bool showAll)
        {
            this.showAll = showAll;
            Refresh();
        }

        /// <summary>
        /// Updates the toggle's display without triggering its callback. It then runs the query
        /// even when the text equals the current one, so one Refresh always follows.
        /// </summary>
        public void SearchGood(string name, SearchType type)
        {
            this.type = type;
            SetUpTypeToggle();

            inputField.text = name;
            ExecuteNewQuerry(name);
        }

        public SearchType GetSearchType() => type;

        void OnClearButtonClicked()
        {
            SearchGood("", type);
        }

        /// <summary>
        /// Restores the defaults (show-all off, no category, empty text, Result type), and the
        /// final SearchGood performs a single refresh.
        /// </summary>
        public void ResetInput()
        {
            showAll = false;
            currentCategory = null;
            allToggle.SetUp(showAll, OnAllToggleClicked);
            SearchGood("", SearchType.Result);
        }

        void Test(string value)
        {
            inputField.text = value;
        }

        void EditorSetUp()
        {
            this.EnsureComponent(typeToggle, out typeToggle, "TypeToggle");
            this.EnsureComponent(inputField, out inputField, "InputField");
            this.EnsureComponent(clearButton, out clearButton, "InputField/ClearButton");
            this.EnsureComponent(allToggle, out allToggle, "AllToggle");
        }
    }
}
