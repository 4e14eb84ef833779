/*
 * Positions element next to the TMP text. Whenever the string differs from the one last laid out,
 * Rebuild measures the text's preferred size, applies elementPivot to element and calls
 * AllignToSharedParent with the text's world position, that size, textAllign and offset. Update
 * polls every frame, and Refresh runs Rebuild at once.
 */
using TMPro;
using UnityEngine;

namespace Rendania.View.Utils
{
    public class ElementToTextAlligner : MB
    {
        [SerializeField] private Vector2 offset = new Vector2(10, 0);
        [SerializeField] private AnchorPresets textAllign = AnchorPresets.MiddleRight;
        [SerializeField] private AnchorPresets elementPivot = AnchorPresets.MiddleLeft;
        [Header("Manual Refs")]
        [SerializeField] private TMP_Text text;

        [SerializeField] private RectTransform textRect;
        [SerializeField] private RectTransform element;

        private string lastText;
        private bool forceRefresh;

        protected virtual void Update()
        {
            if (ShouldRebuild()) Rebuild();
        }

        private bool ShouldRebuild()
        {
            if (!text) return false;
            if (forceRefresh) return true;

            // lastText starts null, so the first frame with text lays out; after that only a
            // changed string triggers work, not a font or size change with identical text.
            if (text.text != lastText) return true;

            return false;
        }

        private void Rebuild()
        {
            Vector2 textSize = text.GetPreferredValues();

            element.SetPivot(elementPivot);
            element.AllignToSharedParent(text.transform.position, textSize, textAllign, offset);

            lastText = text.text;
            forceRefresh = false;
        }

        public virtual void Refresh()
        {
            Rebuild();
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(element, out element);
            this.EnsureComponent(text, out text, AddComponentAt.Child);
            this.EnsureComponent(textRect, out textRect, AddComponentAt.Child);
        }
    }
}
