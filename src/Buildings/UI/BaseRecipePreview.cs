/*
 * Base for recipe preview widgets: SetUp stores the recipe model, lets the subclass fill the name,
 * picks the grade sprite and then shows the object. The grade tooltip does not copy text at setup;
 * it calls back into the stored model each time it opens, so it always describes the most recently
 * set recipe.
 */
namespace Rendania.Buildings.UI
{
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using Rendania.View;
    using Rendania.View.HUD;

    public abstract class BaseRecipePreview : GameMB
    {
        [SerializeField] protected TMP_Text nameText;
        [SerializeField] protected Image gradeIcon;
        [SerializeField] protected SimpleTooltipRemoteTrigger gradeTrigger;
        /// <summary>
        /// When set, the grade's plain icon is shown; otherwise its framed icon is used.
        /// </summary>
        [Header("Settings")]
        [SerializeField] bool useRegularGradeIcon;


        RecipeModel recipeModel;


        protected virtual void Start()
        {
            // The trigger gets a method rather than a string, so SetUp may run before or after
            // Start and the tooltip still reads the current recipe.
            gradeTrigger.SetUp(GetGradeDesc);
        }

        protected void SetUp(RecipeModel recipeModel)
        {
            this.recipeModel = recipeModel;
            SetUpName();
            SetUpGrade();
            SetActive(true);
        }

        protected abstract void SetUpName();

        private void SetUpGrade()
        {
            gradeIcon.sprite = useRegularGradeIcon
                ? recipeModel.grade.icon
                : recipeModel.grade.frameIcon;
            // The icon is hidden whenever the grade has no frame icon, whichever sprite was picked
            // above.
            gradeIcon.enabled = recipeModel.grade.frameIcon != null;
        }

        private string GetGradeDesc()
        {
            return recipeModel.GetGradeDescription();
        }

        protected virtual void EditorSetUp()
        {
            this.EnsureComponent(nameText, out nameText, "NameText");
            this.EnsureComponent(gradeIcon, out gradeIcon, "Grade");
            this.EnsureComponent(gradeTrigger, out gradeTrigger, "Grade");
        }
    }
}
