/*
 * A heading row for a wiki category: SetUp writes the category text, moves the row last, and sets
 * its height to fit the text.
 */
using TMPro;
using UnityEngine;

namespace Rendania.View.UI.Wiki
{
    public class WikiCategorySlot : MB, ISlot
    {
        [SerializeField] private TMP_Text text;
        [SerializeField] private float margin = 5f;

        public void SetUp(Model.Configs.WikiCategory category)
        {
            SetUpText(category);
            SetAsLast();
            AdjustSize();
            SetActive(true);
        }

        private void SetUpText(Model.Configs.WikiCategory category)
        {
            text.SetText(category.text);
        }

        private void AdjustSize()
        {
            RectTransform.sizeDelta = new Vector2(RectTransform.sizeDelta.x, GetRectSize().y);
        }

        public override Vector2 GetRectSize()
        {
            // Returns the preferred text size plus the margin above and below. For example, a
            // preferred height of 40 with margin 5 gives 50. AdjustSize keeps the current width
            // and takes only the height.
            return text.GetPreferredValues() + new Vector2(0f, margin * 2f);
        }

        #region Editor
        private void EditorSetUp()
        {
            EnsureComponent(text, out text, "Text");
        }
        #endregion
    }
}
