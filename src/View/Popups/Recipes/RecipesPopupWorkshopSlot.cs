/*
 * Shows one recipe of a placed workshop as a pickable row of the recipes popup. SetUp stores the
 * workshop, recipe state and callback, then fills the recipe slot, the icon and the numbered name.
 * It clears the highlight before activating the row. Background clicks report this slot to the
 * callback, the preview button focuses the workshop and asks the popup to close, and global limit
 * changes are passed on to the recipe slot.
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
    public class RecipesPopupWorkshopSlot : GameMB,
        IRecipeSlot
    {
        [SerializeField] Button button;
        [SerializeField] Button previewButton;
        [SerializeField] Image buildingIcon;
        [SerializeField] UIHighlight highlight;
        [SerializeField] TMP_Text buildingNameText;
        [SerializeField] WorkshopRecipeSlot recipeSlot;

        Workshop workshop;
        WorkshopRecipeState recipe;
        Action<IRecipeSlot> interactionCallback;

        void Start()
        {
            button.AddCallback(OnBackgroundButtonClicked);
            previewButton.AddCallback(OnPreviewClicked);
        }

        public void SetUp(Workshop workshop, WorkshopRecipeState recipe, Action<IRecipeSlot> interactionCallback)
        {
            this.workshop = workshop;
            this.recipe = recipe;
            this.interactionCallback = interactionCallback;

            SetUpRecipe();
            SetUpBuilding();
            ResetHighlight();

            SetActive(true);
        }

        void SetUpBuilding()
        {
            buildingIcon.sprite = workshop.model.icon;
            // The model's display name plus the construction service's show index tells workshops
            // of one type apart, giving for example 'Name #2'.
            buildingNameText.text = string.Format("{0} #{1}", workshop.model.displayName, GameMB.ConstructionService.GetShowIndex(workshop));
        }

        void SetUpRecipe()
        {
            // The last argument rebuilds this recipe slot, with the same workshop and state,
            // whenever the slot invokes it.
            recipeSlot.SetUp(workshop, recipe, OnBackgroundButtonClicked, _ => SetUpRecipe());
        }

        void OnBackgroundButtonClicked()
        {
            interactionCallback(this);
        }

        void OnPreviewClicked()
        {
            // Switches from the popup to the building itself: the game input service focuses the
            // workshop, then a close request is sent for the popup.
            GameInputService.Focus(workshop);
            GameBlackboardService.RecipesPopupCloseRequested.OnNext();
        }

        public void OnGlobalLimitChanged(int globalLimit)
        {
            recipeSlot.OnGlobalLimitChanged(globalLimit);
        }

        public void Pick()
        {
            highlight.Highlight();
        }

        public void Unpick()
        {
            highlight.Unhighlight();
        }

        public void ResetHighlight()
        {
            highlight.ForceUnhighlight();
        }

        /// <summary>
        /// The recipe model is looked up through the workshop from the stored state instead of
        /// being kept in a field.
        /// </summary>
        public WorkshopRecipeModel GetRecipe() { return workshop.GetRecipeModel(recipe); }

        void EditorSetUp()
        {
            this.EnsureComponent(recipeSlot, out recipeSlot);
            this.EnsureComponent(button, out button);
            this.EnsureComponent(highlight, out highlight);
            this.EnsureComponent(buildingIcon, out buildingIcon, "Building/Icon");
            this.EnsureComponent(previewButton, out previewButton, "Building/Icon");
            this.EnsureComponent(buildingNameText, out buildingNameText, "Building/NameText");
        }
    }
}
