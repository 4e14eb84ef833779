/*
 * A button in the goals popup for one goal category, or for all categories when its category is
 * null. SetUp stores the category and a callback. A click passes this slot back through that
 * callback, so the receiver can call Pick or Unpick on it and read GetCategory.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UniRx;
using Rendania.Model;
using Rendania.View;
using Rendania.View.HUD;
using System;

namespace Rendania.WorldMap.UI.Goals
{
	public class GoalsCategorySlot : MB
    {
        [SerializeField] private Button button;
        [SerializeField] private TMP_Text nameText;
        [SerializeField] private UIHighlight highlight;
        
        private LabelModel category;
        private Action<GoalsCategorySlot> callback;

        private void Start()
        {
            StartButton();
        }

        private void StartButton()
        {
            // Registered once in Start, while SetUp may run repeatedly; the handler reads whatever
            // callback SetUp stored last.
            button.AddCallback(OnClick);
        }

        public void SetUp(LabelModel category, Action<GoalsCategorySlot> callback)
        {
            this.category = category;
            this.callback = callback;
            SetUpName();
            SetActive(true);
        }

        private void SetUpName()
        {
            // A null category labels this slot as the entry for all categories.
            nameText.text = category != null
                ? category.displayName.ToString()
                : GetText("GameUI_RecipesPopup_Categories_All");
        }
        
        private void OnClick()
        {
            callback(this);
        }

        public void Pick() => highlight.Highlight();

        public void Unpick() => highlight.Unhighlight();

        public LabelModel GetCategory() => category;
        
        private void EditorSetUp()
        {
            this.EnsureComponent(button, out button);
            this.EnsureComponent(nameText, out nameText, "Text");
            this.EnsureComponent(highlight, out highlight, "Highlight");
        }
    }
}
