/*
 * Draws one recipe entry: the product's icon, the recipe grade icon, and a toggle whose checkmark
 * shows whether the recipe is active. The owning overlay passes the slot's index and a click
 * callback in SetUp. The button handler registered once in Start reports that index back, so the
 * same slot can be set up again for a different recipe.
 */
using System;
using Rendania.Model;
using Rendania.View;
using MyBox;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI {
    public class BuildingRecipeSlot : GameMB {

        [SerializeField] Image icon;
        [SerializeField] Image gradeIcon;
        [SerializeField] GameObject toggleMarker;
        [SerializeField] Button toggleButton;

        Good product;
        int index;
        Action<int> onToggleClicked;

        void Start() {
            toggleButton.AddCallback(OnToggleClicked);
        }

        public void SetUp(Good product, RecipeGradeModel grade, int index, bool isToggleOn, Action<int> onToggleClicked) {
            this.index = index;
            this.product = product;
            this.onToggleClicked = onToggleClicked;

            SetUpGood(product);
            SetUpGrade(grade);
            SetUpToggle(isToggleOn);

            SetActive(true);
        }

        void SetUpGood(Good product) {
            icon.sprite = MB.Settings.GetGoodIcon(product.name);
        }

        void SetUpGrade(RecipeGradeModel grade) {
            gradeIcon.sprite = grade.icon;
        }

        void SetUpToggle(bool isToggleOn) {
            // A null callback hides the toggle button, so OnToggleClicked cannot be reached
            // without a callback.
            toggleButton.SetActive(onToggleClicked != null);
            toggleMarker.SetActive(isToggleOn);
        }

        void OnToggleClicked() {
            onToggleClicked(index);
        }

        void EditorSetUp() {
            this.EnsureComponent(ref icon, "Icon");
            this.EnsureComponent(ref toggleButton, "Toggle");
            this.EnsureComponent(ref toggleMarker, "Toggle/Checkmark");
            this.EnsureComponent(ref gradeIcon, "Grade");
        }

    }
}
