/*
 * Plans a rectangular drag selection of free grass tiles for construction. SetUp takes the
 * pointer's grid cell as the anchor and starts a per-frame routine that rebuilds the frame
 * rectangle from that anchor to the current pointer cell. Cancel hides the content and stops the
 * routine. Plan markers come from a pool reused by index and are redrawn only when the rectangle
 * changes. GetPositions returns the available cells of the last computed rectangle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using Rendania.View;
using UniRx;
using UnityEngine;

namespace Rendania.Controller
{
    public class FieldsPlanner : GameMB, IConstructionPlanner
    {
        [SerializeField] private SpriteRenderer selectionFrame;
        [SerializeField] private GameObject content;
        [SerializeField] private TilePlan planPrefab;

        private Vector2Int initialPos;
        private IDisposable routine;
        private RectInt lastFrameRect;
        /// <summary>
        /// Pool of plan markers that only grows. Entries beyond the current selection are hidden
        /// rather than destroyed.
        /// </summary>
        private List<TilePlan> plans = new List<TilePlan>();
        
        public void SetUp()
        {
            initialPos = GameMB.GameInputService.PointerPosition.Value.ToGrid();
            selectionFrame.transform.localPosition = initialPos.ToWorld();
            SetUpRoutine();
            content.SetActive(true);
        }

        private void SetUpRoutine()
        {
            // Disposing any previous routine keeps repeated SetUp calls from stacking per-frame
            // subscriptions.
            routine?.Dispose();
            routine = MB.RXService.EveryUpdate()
                .Subscribe(_ => UpdateSelection());
            // Running once right away sets lastFrameRect for this drag before the first frame
            // tick.
            UpdateSelection();
        }

        public void Cancel()
        {
            content.SetActive(false);
            routine?.Dispose();
            routine = null;
        }

        public List<Vector2Int> GetPositions()
        {
            List<Vector2Int> result = new List<Vector2Int>();
            // Availability is checked again here, so a cell filled since the last highlight is
            // left out.
            var rect = lastFrameRect;
             
            for (int x = rect.x; x < (rect.x + rect.width); x++)
            for (int y = rect.y; y < rect.y + rect.height; y++)
            {
                if(IsAvaiable(x, y))
                    result.Add(new Vector2Int(x,y));
            }

            return result;
        }

        private void UpdateSelection()
        {
            Vector2Int endPos = GameMB.GameInputService.PointerPosition.Value.ToGrid();
            // The extra 1x1 makes both end cells inclusive. For example, anchor (2,5) and pointer
            // (4,3) give x 2, y 3, width 3 and height 3.
            RectInt rect = FromDragPoints(initialPos, endPos, 1, 1);
            selectionFrame.transform.localPosition = new Vector3(rect.x, 0, rect.y);
            selectionFrame.size = new Vector2(rect.width, rect.height);
            // Markers are re-placed only when the rectangle actually changes, not on every frame.
            if (!rect.Equals(lastFrameRect))
            {
                UpdateHighlight(rect);
            }

            lastFrameRect = rect;
        }
        
        private void UpdateHighlight(RectInt rect)
        {
            int count = 0;
            for (int x = rect.x; x < (rect.x + rect.width); x++)
            for (int y = rect.y; y < rect.y + rect.height; y++)
            {
                if(IsAvaiable(x, y))
                    GetPlan(count++).SetUp(new Vector2Int(x, y));
            }

            // Markers left over from a larger earlier selection are hidden.
            for (; count < plans.Count; count++)
                plans[count].Hide();
        }

        private bool IsAvaiable(int x, int y)
        {
            // A cell qualifies only if its field type is grass and the construction grid there is
            // empty.
            return GameMB.MapService.Fields.Get(x, y).Type == FieldType.Grass && GameMB.ConstructionService.IsGridEmpty(x,y);
        }
        
        private TilePlan GetPlan(int index)
        {
            if (index >= plans.Count) 
                plans.Add(Instantiate(planPrefab, content.transform));

            return plans[index];
        }

        private RectInt FromDragPoints(Vector2Int P1, Vector2Int P2, int extraWidth, int extraHeight)
        {
            return new RectInt(Mathf.Min(P1.x, P2.x), Mathf.Min(P1.y, P2.y), Mathf.Abs(P1.x - P2.x) + extraWidth, Mathf.Abs(P1.y - P2.y) + extraHeight);
        }
        
        void EditorSetUp()
        {
        }
    }
}
