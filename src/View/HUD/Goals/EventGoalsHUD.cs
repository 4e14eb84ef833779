/*
 * Shows the current cycle's active world goals under a header naming the world event on the
 * current map field, and refreshes both on a slow update registered in Start. The slot list is
 * reused: each goal fills the slot at its index, and HideRest receives the count filled. GetHeight
 * lets a parent stack this panel, and it returns zero while the content is inactive.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using Rendania.Services.World;
using TMPro;
using UnityEngine;

namespace Rendania.View.HUD.Goals
{
    public class EventGoalsHUD : GameMB
    {
        [SerializeField] TMP_Text header;
        [SerializeField] RectTransform content;
        [SerializeField, Header("Settings")] float baseHeightOffset;
        [SerializeField] List<GoalsHUDSlot> slots;

        private void Start() { SetUpSlowUpdate(SlowUpdate); }

        public void SlowUpdate()
        {
            UpdateHeader();
            UpdateSlots();
        }

        void UpdateHeader()
        {
            // The header keeps its old text unless there is a goal and an event on the current
            // field, so GetEvent is reached only after HasEvent passes.
            if (!HasAnyGoal()) return;
            TMPExtensions.SetText(header,
                MB.Settings.GetWorldEvent(MB.WorldStateService.GetEvent(StateService.Conditions.worldMapField).model).displayName);
        }

        void UpdateSlots()
        {
            var index = 0;
            foreach (var goal in MB.WorldStateService.Cycle.activeCycleGoals)
                GetOrCreate(slots, index++).SetUp(goal, MB.Settings.GetGoal(goal.model));
            HideRest(slots, index);
            content.SetActive(index > 0 && IsGameActive);
        }

        bool HasAnyGoal() { return MB.WorldStateService.Cycle.activeCycleGoals.Count > 0 && MB.WorldStateService.HasEvent(StateService.Conditions.worldMapField); }

        /// <summary>
        /// Example: an offset of 40 with two active slots 30 high gives 100; inactive slots add
        /// nothing.
        /// </summary>
        public float GetHeight() { return content.IsActiveInHierarchy() ? baseHeightOffset + slots.Sum(s => s.ActiveSelf ? s.GetRectSize().y : 0) : 0; }

        void EditorSetUp()
        {
            this.EnsureComponent(content, out content, "Content");
            this.EnsureComponent(header, out header, "Content/HeaderText");
            this.EnsureArray(slots, out slots);
        }
    }
}
