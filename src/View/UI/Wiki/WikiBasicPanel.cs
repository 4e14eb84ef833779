/*
 * Shows the wiki's basic-topics category: one slot for each active topic in the settings, and a
 * preview of the picked topic. A blackboard request for the popup or for a given topic calls
 * RequestPopup and then picks a slot. That pick goes through the slot's click callback back into
 * Pick, which moves the highlight and fills the preview. On each show the slots are rebuilt, and
 * the first slot is picked if nothing is picked yet.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model.Configs;
using Rendania.View;
using UniRx;
using UnityEngine;

namespace Rendania.View.UI.Wiki
{
    public class WikiBasicPanel : WikiCategoryPanel
    {
        [SerializeField] private GameObject activeMarker;
        [SerializeField] private WikiBasicPreview preview;
        [SerializeField] private List<WikiBasicSlot> slots;
        
        private WikiBasicSlot current;


        protected override void OnStart()
        {
            PrepareForEvents();
        }
        
        
        // ----
        
        
        private void PrepareForEvents()
        {
            // Both subscriptions pass through WhenActive with the marker. UniRx's AddTo disposes
            // them together with this component.
            MB.BlackboardService.WikiPopupRequested
                .WhenActive(activeMarker)
                .Subscribe(_ => ShowFirst())
                .AddTo(this);
            
            MB.BlackboardService.WikiTopicRequested
                .WhenActive(activeMarker)
                .Subscribe(ShowTopic)
                .AddTo(this);
        }
        
        private void ShowTopic(WikiTopic topic)
        {
            RequestPopup();
            // First throws if no slot holds the topic, so only topics that are active and got a
            // slot in SetUpSlots can be requested.
            GetSlotForTopic(topic).Pick();
        }

        private void ShowFirst()
        {
            RequestPopup();
            slots.First().Pick();
        }

        protected override void OnShow()
        {
            SetUpSlots();
            EnsureAnyPick();
        }

        private void EnsureAnyPick()
        {
            if (current == null)
                Pick(slots.First());
        }

        private WikiBasicSlot GetSlotForTopic(WikiTopic topic) => slots.First(ts => ts.Topic == topic);
        
        private void SetUpSlots()
        {
            // i counts only active topics, so the used slots stay contiguous. For example, topics
            // A (active), B (inactive) and C (active) fill slots 0 and 1, and HideRest gets 2.
            int i = 0;
            foreach (var topic in MB.Settings.wikiTopics)
                if (topic.IsActive)
                    GetOrCreate(slots, i++).SetUp(topic, Pick);

            HideRest(slots, i);
        }

        private void Pick(WikiBasicSlot slot)
        {
            // Picking the current slot again does nothing, so the preview is not rebuilt.
            if (slot == current)
                return;

            current?.Unhilight();
            current = slot;
            current.Highlight();
            preview.Show(current.Topic);
        }

        #region Editor
        private void EditorSetUp()
        {
            EnsureComponent(preview, out preview, "Content/Preview");
            EnsureArray(slots, out slots);
        }
        #endregion
    }
}
