/*
 * Fills one row of the glade tooltip with a label, an icon, a background tint and a stack count.
 * SetUp writes all four and activates the row.
 */
using Rendania.View;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Glades.View
{
    public class GladeIndicatorSlot : GameMB
    {
        [SerializeField] private Image bg = default;
        [SerializeField] private Image image = default;
        [SerializeField] private TMP_Text textMesh = default;
        [SerializeField] private TMP_Text counterText = default;
        [SerializeField] private GameObject counterParent = default;
        
        public void SetUp(string text, Sprite icon, Color bgColor, int amount)
        {
            textMesh.text = text;
            image.sprite = icon;
            bg.color = bgColor;
            SetUpAmount(amount);
            SetActive(true);
        }

        private void SetUpAmount(int amount)
        {
            // The badge shows only for an amount of two or more, so an amount of 1, 0 or less
            // hides it. The text is still written, for example "x1".
            counterParent.SetActive(amount > 1);
            counterText.text = $"x{amount}";
        }
        
        private void EditorSetUp()
        {
            this.EnsureComponent<Image>(bg, out bg, "BG");
            this.EnsureComponent<Image>(image, out image, "Icon");
            this.EnsureComponent<TMP_Text>(textMesh, out textMesh, "Text");
            this.EnsureComponent<TMP_Text>(counterText, out counterText, "StacksBadge/Counter");
            EnsureComponent(counterParent, out counterParent, "StacksBadge");
        }
    }
}
