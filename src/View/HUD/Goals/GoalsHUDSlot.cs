/*
 * Renders one goal as a single text line: its description followed by progress, or struck through
 * in the completed colour once the goal is rewarded.
 */
using Cysharp.Threading.Tasks;
using Rendania.Model.Goals;
using TMPro;
using UnityEngine;

namespace Rendania.View.HUD.Goals
{
    public class GoalsHUDSlot : GameMB
    {
        [SerializeField] Color completedColor = Color.gray;
        [SerializeField] Color defaultColor = Color.white;
        [SerializeField] TMP_Text objectiveText;

        GoalState state;
        GoalModel model;

        /// <summary>
        /// Must be called before any text is built, because the formatting reads the stored state
        /// and model.
        /// </summary>
        public void SetUp(GoalState state, GoalModel model)
        {
            this.state = state;
            this.model = model;

            SetUpObjectives();
            SetActive(true);
        }

        void SetUpObjectives()
        {
            objectiveText.text = FormatObjectiveText();
            objectiveText.color = state.rewarded ? completedColor : defaultColor;
        }

        string FormatObjectiveText()
        {
            // Rewarded goals are wrapped in TMP strikethrough tags and show no progress.
            if (state.rewarded) return $"<s>{model.Description}</s>";
            return $"{model.Description}{GetProgressText()}";
        }

        string GetProgressText()
        {
            // When GameController is null, meta progress is always appended in parentheses.
            // Otherwise game progress is used, and it is dropped entirely when IsNone is true.
            if (GameController == null) return $" ({model.GetMetaProgressText(state)})";
            var progress = model.GetGameProgressText(state);
            return progress.IsNone() ? "" : $" ({progress})";
        }

        void EditorSetUp() { this.EnsureComponent(objectiveText, out objectiveText, "NameText"); }
    }
}
