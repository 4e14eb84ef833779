/*
 * Lists the meta goals that are tracked and not yet rewarded. The slots are rebuilt when the
 * object is enabled, once the meta controller is ready, and again whenever the goals popup closes.
 * The content is hidden when no goal qualifies.
 */
using System.Collections.Generic;
using Rendania.Services;
using Rendania.Services.World;
using UniRx;
using UnityEngine;

namespace Rendania.View.HUD.Goals
{
    public class GoalsHUD : GameMB
    {
        [SerializeField] RectTransform content;
        [SerializeField] List<GoalsHUDSlot> slots;

        private void Start() { PrepareForEvents(); }

        void PrepareForEvents()
        {
            // AddTo ties the subscription to this object, so it ends when the object is destroyed.
            MB.BlackboardService.GoalsPopupClosed.Subscribe(_ => UpdateSlots()).AddTo(this);
        }
        private void OnEnable() { CallWhenMetaControllerReady(UpdateSlots); }

        public void UpdateSlots()
        {
            var index = 0;
            foreach (var state in MB.MetaStateService.Goals.goals)
            {
                if (!ShouldBeTracked(state)) continue;
                GetOrCreate(slots, index++).SetUp(state, MB.Settings.GetGoal(state.model));
            }
            HideRest(slots, index);
            content.SetActive(index > 0);
        }

        bool ShouldBeTracked(Model.Goals.GoalState state) { return state.tracked && !state.rewarded; }

        void EditorSetUp()
        {
            this.EnsureComponent(content, out content, "Content");
            this.EnsureArray(slots, out slots);
        }
    }
}
