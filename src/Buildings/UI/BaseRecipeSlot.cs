/*
 * Shows one recipe of a production building as a UI slot. The slot displays the recipe's name, an
 * on/off checkmark, the produced good with its effect-adjusted amount, a grade icon with a tooltip
 * and, when a subclass asks for it, a mm:ss time. Subclasses supply the name, product, recipe and
 * toggle action, then call the protected SetUp with the building, recipe model and recipe state.
 * After that they may call SetUpTime. Start wires the toggle button and the grade tooltip once.
 * Each click runs the subclass action and then re-reads the checkmark from recipeState.active.
 */
using Rendania.Model;
using Rendania.View.HUD;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI
{
    public abstract class BaseRecipeSlot: GameMB
    {
        [Header("Settings")]
        [SerializeField] float toggleYWithoutTime = -1.4f;

        [SerializeField] protected Button toggleButton;
        [SerializeField] protected GameObject toggleCheckmark;
        [SerializeField] protected TMP_Text timeText;
        [SerializeField] protected TMP_Text nameText;
        [SerializeField] protected GoodSlot goodSlot;
        [SerializeField] protected Image gradeIcon;
        [SerializeField] protected SimpleTooltipRemoteTrigger gradeTrigger;
        /// <summary>
        /// Picks which grade sprite SetUpGrade shows: the regular icon when true, the frame icon
        /// when false.
        /// </summary>
        [SerializeField] bool useRegularGradeIcon;

        ProductionBuilding building;
        protected RecipeModel recipeModel;
        protected RecipeState recipeState;


        protected abstract void SetUpName();
        protected abstract void OnToggleClicked();
        protected abstract Good GetProduct();
        protected abstract RecipeModel GetRecipe();


        protected virtual void Start()
        {
            toggleButton.onClick.AddListener(ToggleClicked);
            // The tooltip gets a delegate rather than text, so it reads the grade description of
            // whichever recipe the slot holds when it opens.
            gradeTrigger.SetUp(GetGradeDesc);
        }


        /// <summary>
        /// All three fields are stored before the setup steps run, because every step reads at
        /// least one of them.
        /// </summary>
        protected void SetUp(ProductionBuilding building, RecipeModel recipeModel, RecipeState recipeState)
        {
            this.building = building;
            this.recipeModel = recipeModel;
            this.recipeState = recipeState;

            SetUpName();
            SetUpToggle();
            SetUpGood();
            SetUpGrade();
            SetActive(true);
        }


        void SetUpToggle()
        {
            toggleCheckmark.SetActive(recipeState.active);
        }


        void SetUpGrade()
        {
            gradeIcon.sprite = useRegularGradeIcon ? recipeModel.grade.icon : recipeModel.grade.frameIcon;
            // Visibility always depends on frameIcon, even when the regular icon is the sprite in
            // use.
            gradeIcon.enabled = recipeModel.grade.frameIcon != null;
        }


        protected virtual void SetUpGood()
        {
            // The shown amount comes from EffectsService, using this building and the product and
            // recipe the subclass returns.
            goodSlot.SetUp(EffectsService.GetProduction(building, GetProduct(), GetRecipe(), false));
        }


        string GetGradeDesc()
        {
            return recipeModel.GetGradeDescription();
        }


        void ToggleClicked()
        {
            OnToggleClicked();
            // The checkmark is refreshed after the subclass handler, so it shows
            // recipeState.active as the handler left it.
            SetUpToggle();
        }


        protected void SetUpTime(float time)
        {
            toggleButton.GetRectTransform().SetAnchoredY(toggleYWithoutTime);
            // The "mm" format shows only the minutes component, so 95 s reads "01:35" and 3600 s
            // reads "00:00".
            timeText.text = TimeSpan.FromSeconds(time).ToString(@"mm\:ss");
            timeText.SetActive(true);
        }


        protected virtual void EditorSetUp()
        {
            this.EnsureComponent(toggleButton, out toggleButton, "Toggle");
            EnsureComponent(toggleCheckmark, out toggleCheckmark, "Toggle/Checkmark");
            this.EnsureComponent(nameText, out nameText, "NameText");
            this.EnsureComponent(goodSlot, out goodSlot, "Slots/GoodSlot");
            this.EnsureComponent(gradeIcon, out gradeIcon, "Grade");
            this.EnsureComponent(gradeTrigger, out gradeTrigger, "Grade");
            this.EnsureComponent(timeText, out timeText, "Time");
            // The time label starts hidden and only appears after a subclass calls SetUpTime.
            timeText.SetActive(false);
        }
    }
}
