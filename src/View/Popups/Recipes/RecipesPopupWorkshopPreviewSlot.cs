/*
 * Shows a recipe of a workshop type as one pickable row of the recipes popup, using only the
 * workshop and recipe models. SetUp stores the model, recipe and callback, fills the recipe
 * preview, icon and name, and shows the build button only when the workshop is unlocked. It then
 * orders the row last through SetAsLast and clears its highlight before activating it. Clicks on
 * the background or on the preview report this slot to the callback. Pick and Unpick are called
 * from outside, and GetRecipe lets the caller read the recipe back.
 */
using System;
using Rendania.Buildings;
using Rendania.Buildings.UI;
using Rendania.Model;
using Rendania.MVC;
using Rendania.Services;
using Rendania.View.HUD;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Popups.Recipes
{
    public class RecipesPopupWorkshopPreviewSlot : GameMB,
        IRecipeSlot
    {
        [SerializeField] Button button;
        [SerializeField] Button buildButton;
        [SerializeField] Image buildingIcon;
        [SerializeField] UIHighlight highlight;
        [SerializeField] TMP_Text buildingNameText;
        [SerializeField] WorkshopRecipePreview recipeSlot;

        WorkshopModel workshop;
        WorkshopRecipeModel recipe;
        Action<IRecipeSlot> interactionCallback;
        
        void Start()
        {
            button.AddCallback(OnBackgroundButtonClicked);
            buildButton.AddCallback(OnBuildButtonClicked);
        }

        public void SetUp(WorkshopModel workshop, WorkshopRecipeModel recipe, Action<IRecipeSlot> interactionCallback)
        {
            this.workshop = workshop;
            this.recipe = recipe;
            this.interactionCallback = interactionCallback;

            SetUpRecipe();
            SetUpBuilding();
            SetUpButton();
            SetAsLast();
            ResetHighlight();

            SetActive(true);
        }

        void SetUpBuilding()
        {
            buildingIcon.sprite = workshop.icon;
            buildingNameText.text = workshop.displayName.Text;
        }

        void SetUpRecipe()
        {
            // The preview gets the same handler as the background, so a click on either one
            // reports this slot.
            recipeSlot.SetUp(workshop, recipe, OnBackgroundButtonClicked);
        }

        void OnBackgroundButtonClicked()
        {
            interactionCallback(this);
        }

        void OnBuildButtonClicked()
        {
            // Sends the workshop model out as a construction request. The button's visibility is
            // decided only in SetUp, from the unlock state at that time.
            GameBlackboardService.BuildingConstructionRequested.OnNext(workshop);
        }

        void SetUpButton()
        {
            buildButton.SetActive(IsUnlocked());
        }

        public void Pick()
        {
            highlight.Highlight();
        }

        public void Unpick()
        {
            highlight.Unhighlight();
        }

        /// <summary>
        /// A forced unhighlight, used in SetUp so that each set-up row starts unpicked.
        /// </summary>
        public void ResetHighlight()
        {
            highlight.ForceUnhighlight();
        }

        public WorkshopRecipeModel GetRecipe() { return recipe; }

        bool IsUnlocked()
        {
            return GameContentService.IsUnlocked(workshop);
        }

        void EditorSetUp()
        {
            this.EnsureComponent(recipeSlot, out recipeSlot);
            this.EnsureComponent(button, out button);
            this.EnsureComponent(highlight, out highlight);
            this.EnsureComponent(buildButton, out buildButton, "BuildButton");
            this.EnsureComponent(buildingIcon, out buildingIcon, "Building/Icon");
            this.EnsureComponent(buildingNameText, out buildingNameText, "Building/NameText");
        }
    }
}
