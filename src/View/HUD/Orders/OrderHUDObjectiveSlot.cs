/*
 * Shows one objective line in the HUD order tracker and reports its height for layout. It keeps
 * the last logic and a copy of the last state, and rewrites the text only when either changes.
 * Only then does it invoke the rebuild callback, so layout is redone on a change instead of every
 * frame.
 */
using MB;
using System;
using Rendania.Model;
 using Rendania.Model.Orders;
using TMPro;
using UnityEngine;

namespace Rendania.View.HUD.Orders
{
    public class OrderHUDObjectiveSlot: GameMB, ISlot
    {
        [SerializeField] RectTransform rect;
        [SerializeField] TMP_Text text;
        [SerializeField] float padding = 10;

        OrderLogic lastLogic;
        /// <summary>
        /// Created up front so CopyTo always has an instance to copy into.
        /// </summary>
        private ObjectiveState lastState = new ();
        Action rebuildCallback;

        public override Vector2 GetRectSize()
        {
            // An inactive line takes no space in the layout.
            if (!ActiveInHierarchy)
                return Vector2.zero;

            // Height follows the text's preferred height, so a line that wraps grows the slot; for
            // example, 36 plus padding 10 gives 46.
            return new Vector2(rect.sizeDelta.x, text.preferredHeight + padding);
        }

        public void SetUp(OrderLogic logic, ObjectiveState state, Action rebuildCallback)
        {
            this.rebuildCallback = rebuildCallback;

            SetUpText(logic, state);
            SetActive(true);
        }

        void SetUpText(OrderLogic logic, ObjectiveState state)
        {
            if (logic == lastLogic && state.IsSame(lastState))
                return;

            // The state is copied rather than referenced, because the caller keeps mutating the
            // same object and a stored reference would always compare as the same.
            state.CopyTo(lastState);
            lastLogic = logic;
            text.text = logic.GetObjectiveText(state);
            // Runs after the text is set, so the rebuilt layout measures the new preferred height.
            rebuildCallback();
        }

        void EditorSetUp()
        {
            this.EnsureComponent(out rect);
            this.EnsureComponent(out text);
        }
    }
}
