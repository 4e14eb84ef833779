/*
 * A tooltip built from key/value rows. Show fills one segment per row, sizes the panel to fit, and
 * then animates it toward the target.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
    public class SegmentsTooltip : Tooltip
    {
        [SerializeField] VerticalLayoutGroup layout;
        [SerializeField] List<TooltipSegment> segments;

        public void Show(RectTransform target, List<KeyValuePair<string, string>> texts, TooltipSettings settings = null)
        {
            SetUpSlots(texts);
            SetUpHeight(texts);
            AnimateShow(target, settings);
        }

        void SetUpSlots(List<KeyValuePair<string, string>> texts)
        {
            int i = 0;
            foreach (var row in texts)
            {
                this.GetOrCreate(segments, i++).SetUp(row.Key, row.Value);
            }

            // HideRest receives the count of filled rows as its starting index.
            this.HideRest(segments, i);
        }

        void SetUpHeight(List<KeyValuePair<string, string>> texts)
        {
            // Uses the first segment's height for every row, so the segment list must not be
            // empty. For example, 3 rows of height 40 with spacing 8 give a height of 128. The
            // width is kept as it was.
            var height = segments.First().GetRectTransform().sizeDelta.y;
            RectTransform.sizeDelta = new Vector2(RectTransform.sizeDelta.x,
                height * texts.Count + layout.spacing);
        }


        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(layout, out layout, "List");
            this.EnsureArray(segments, out segments);
            SetActive(false);
        }
    }
}
