/*
 * A two-state switch between searching by result and searching by ingredient. SetUp sets the state
 * from outside without calling back. A click flips the state, tweens the slider to the chosen
 * icon, updates both icons and then reports the new type to the callback given in SetUp.
 */
using DG.Tweening;
using Rendania.MVC;
using Rendania.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Popups.Recipes
{
    public class RecipesSearchTypeToggle : GameMB
    {
        [SerializeField] Button button;
        [SerializeField] RectTransform sliderIcon;
        [SerializeField] RecipeSearchTypeToggleIcon productsIcon;
        [SerializeField] RecipeSearchTypeToggleIcon ingredientsIcon;
        [Header("Settings")]
        [SerializeField] float duration = .25f;
        [SerializeField] Ease ease = Ease.InOutSine;
        
        SearchType type;
        System.Action<SearchType> callback;
        
        void Start()
        {
            ButtonExtensions.AddCallback(button, OnClick);
        }

        public void SetUp(SearchType type, System.Action<SearchType> callback)
        {
            this.type = type;
            this.callback = callback;
            AdjustIcons();
        }

        void AdjustIcons()
        {
            // The slider moves to the active icon's anchored position over duration seconds with
            // the configured ease, while both icons switch state at once.
            sliderIcon.DOAnchorPos(GetSliderIconTargetPos(), duration).SetEase(ease);
            productsIcon.Set(type == SearchType.Result);
            ingredientsIcon.Set(type == SearchType.Ingredient);
        }

        Vector2 GetSliderIconTargetPos()
        {
            // Any type other than Ingredient places the slider on the products icon.
            return type == SearchType.Ingredient ? ingredientsIcon.GetRectTransform().anchoredPosition : productsIcon.GetRectTransform().anchoredPosition;
        }

        void OnClick()
        {
            // Any type other than Ingredient flips to Ingredient.
            type = type == SearchType.Ingredient ? SearchType.Result : SearchType.Ingredient;
            AdjustIcons();
            // The callback set in SetUp is required before the first click, and it runs only after
            // the visuals have already changed.
            callback(type);
        }

        void EditorSetUp()
        {
            this.EnsureComponent(button, out button);
            this.EnsureComponent(sliderIcon, out sliderIcon, "Slider");
            this.EnsureComponent(productsIcon, out productsIcon, "Products");
            this.EnsureComponent(ingredientsIcon, out ingredientsIcon, "Ingredients");
        }
    }
}
