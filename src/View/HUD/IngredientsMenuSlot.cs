/*
 * One entry of the radial ingredients menu. It shows a good with its available amount against the
 * recipe amount, dims and unhighlights it when not allowed, and shows its priority number when
 * above zero. A click hands the state to the menu's callback, which mutates it, then redraws from
 * the same state object so the change is visible at once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Rendania.Buildings;

namespace Rendania.View.HUD
{
    public class IngredientsMenuSlot : GameMB
    {
        [SerializeField] private UIHighlight highlight;
        [SerializeField] private Button button;
        [SerializeField] private RangeGoodSlot slot;
        [SerializeField] private TMP_Text prioCounter;

        private IngredientState state;
        private Action<IngredientState> clickCallback;

        private void Start()
        {
            button.AddCallback(OnClick);
        }

        public void SetUp(IngredientState state, Action<IngredientState> clickCallback)
        {
            this.state = state;
            this.clickCallback = clickCallback;

            UpdateState();
        }

        private void UpdateState()
        {
            SetUpSlot();
            UpdatePrio();
        }

        private void SetUpSlot()
        {
            // reverseTexts true puts the available amount first and the recipe amount second in
            // the range text. The footnote goes in as a delegate, so it is built when the tooltip
            // opens.
            slot.SetUp(state.good, GetAmount(), true, GetTooltipFootnote);
            slot.SetDimmed(!state.allowed);
            highlight.SwitchForceHighlight(state.allowed);
        }

        private int GetAmount()
        {
            // Without a GameController no storage is queried, and the good's own amount fills both
            // sides of the range.
            if (GameMB.GameController == null)
                return state.good.amount;

            return GameMB.StorageService.GetStorage().GetAmount(state.good.name);
        }

        private void UpdatePrio()
        {
            prioCounter.text = state.priority.ToString();
            // Priority 0 hides the counter's parent.
            prioCounter.SetParentActive(state.priority > 0);
        }

        private void OnClick()
        {
            clickCallback.Invoke(state);
            UpdateState();
        }

        private string GetTooltipFootnote()
        {
            // In the first tutorial of the biome no footnote is shown.
            if (MB.TutorialService.IsFirstTutorial(GameMB.Biome))
                return null;

            return GetText("GameUI_BuildingPanel_RecipesPanel_Ingredient_TooltipFootnote", MB.InputService.GetControlDisplayString(MB.InputConfig.InputModifierMore));
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(slot, out slot, null, 0);
            this.EnsureComponent(button, out button, null, 0);
            this.EnsureComponent(highlight, out highlight, "Highlight", 0);
            this.EnsureComponent(prioCounter, out prioCounter, "Prio/Text", 0);
        }
    }
}
