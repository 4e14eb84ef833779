/*
 * Shows the roadmap popup whenever the blackboard's roadmap request stream fires. Each show
 * refills one slot per feature in the configured roadmap, then animates in. The close and confirm
 * buttons both just hide the popup.
 */
using System;
using System.Collections.Generic;
using Rendania.Model.Configs;
using Rendania.View.Popups;
using Rendania.View.UI;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Menu
{
    public class RoadmapPopup : Popup
    {
        #region Manual Refs
        
        [Header("Manual Refs")]
        [SerializeField]
        private RoadmapConfig config;
        
        #endregion

        [SerializeField]
        private Button closeButton;
        [SerializeField]
        private Button confirmButton;
        [SerializeField]
        private List<RoadmapSlot> featureSlots;

        protected override void Start()
        {
            base.Start();
            PrepareForEvents();
            StartButtons();
        }

        private void StartButtons()
        {
            // Both buttons hide the popup; confirm does nothing more than close.
            closeButton.AddCallback(Hide);
            confirmButton.AddCallback(Hide);
        }

        private void PrepareForEvents()
        {
            // AddTo ties the subscription to this component, so requests stop reaching it once it
            // is destroyed.
            BlackboardService.RoadmapPopupRequested
                .Subscribe(_ => Show())
                .AddTo(this);
        }

        public void Show()
        {
            // Slots are refilled on every show, so edits to the config list appear the next time
            // the popup opens.
            SetUpSlots();
            AnimateShow();
        }

        private void SetUpSlots()
        {
            int i = 0;
            // Slots are reused in config order. Slots from index i onward, past the last feature,
            // go to HideRest.
            foreach (var feature in config.features)
            {
                GetOrCreate(featureSlots, i++).SetUp(feature);
            }
            HideRest(featureSlots, i);
        }

        protected override GameObject GetMainParent()
        {
            return content.gameObject;
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(confirmButton, out confirmButton, "Content/Confirm");
            this.EnsureComponent(closeButton, out closeButton, "Content/Close");
            this.EnsureArray(featureSlots, out featureSlots);
        }
    }
}
