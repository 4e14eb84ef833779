/*
 * Base for the wiki's list slots. Subclasses supply the icon, lock state, unlock level and click
 * action, and their SetUp calls SetUpText and SetUpSlot. Locked entries show a lock text, the
 * locked sprite in place of their icon, and a button that cannot be clicked. Pick calls OnClick
 * directly, so a panel can select a slot without going through the button.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Rendania.View.HUD;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.WorldMap;
using Rendania.AdventureModels;
using Rendania.Model.Configs;

namespace Rendania.View.UI.Wiki
{
    public abstract class WikiSlot : MB
    {
        [Header("Text Bounds")]
        [SerializeField] private float withImageLeftOffset = 60f;
        [SerializeField] private float withoutImageLeftOffset = 10f;
        [SerializeField] private Button button;
        [SerializeField] private TextMeshProUGUI textMesh;
        [SerializeField] private UIHighlight highlight;
        [SerializeField] private Image icon;
        [Header("Manual Refs")]
        [SerializeField] private Sprite lockedIcon;

        private void Start()
        {
            button.AddCallback(OnClick);
        }

        protected void SetUpSlot()
        {
            SetUpIcon(GetIcon());
            SetUpButton();
        }

        protected void SetUpText(string unlockedText)
        {
            textMesh.SetText(ShouldShowName() ? unlockedText : GetLockedText());
        }

        private bool ShouldShowName()
        {
            // Debug mode shows the names of locked entries, but their button stays disabled.
            if (IsDebugMode) return true;

            return IsUnlocked();
        }

        private string GetLockedText()
        {
            if (GetUnlockLevel() <= 0)
                return GetText("GameUI_OrdersPopup_Locked");

            // The level shown is one above the stored one, so unlock level 4 shows 5. Levels of
            // zero or less get the generic locked text instead.
            return GetText("GameUI_WikiPopup_LockedByLevelSlot", GetUnlockLevel() + 1);
        }

        public void Pick() => OnClick();

        public void Highlight() => highlight.Highlight();
        
        public void Unhilight() => highlight.Unhighlight();
        
        private void SetUpIcon(Sprite sprite)
        {
            // Without a sprite, the icon's parent is hidden and the text's left edge moves to
            // withoutImageLeftOffset (10 by default) instead of withImageLeftOffset (60).
            if (sprite == null)
            {
                icon.SetParentActive(false);
                textMesh.rectTransform.SetLeft(withoutImageLeftOffset);
            }
            else
            {
                icon.sprite = IsUnlocked() ? sprite : lockedIcon;
                icon.SetParentActive(true);
                textMesh.rectTransform.SetLeft(withImageLeftOffset);
            }
        }
        
        private void SetUpButton()
        {
            button.interactable = IsUnlocked();
        }

        protected abstract void OnClick();

        protected abstract Sprite GetIcon();
        
        protected abstract bool IsUnlocked();

        protected abstract int GetUnlockLevel();

        #region Editor
        protected virtual void EditorSetUp()
        {
            EnsureComponent(button, out button);
            EnsureComponent(highlight, out highlight, "Highlight");
            EnsureComponent(textMesh, out textMesh, "Text");
            EnsureComponent(icon, out icon, "Icon/Icon");
        }
        #endregion
    }
}
