/*
 * Cycle-end popup driven by the world blackboard. A CycleEndPopupRequested event fills upgrade
 * previews from this cycle's unlocked upgrades, refreshes the level panel and description, and
 * then animates in. Confirm publishes the AnimationRequested cycle-end phase and then hides. Close
 * hides directly, and both paths go through Hide, which publishes CycleEndPopupClosed. Every
 * subscription is tied to this object's lifetime through AddTo.
 */
using System.Collections.Generic;
using Rendania.Model;
using Rendania.View.Popups;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI
{
    public class WorldCycleEndPopup : Popup, IWorldObject
    {
        [SerializeField] private Button closeButton;
        [SerializeField] private Button confirmButton;
        [SerializeField] private TMP_Text desc;
        [SerializeField] private WorldCycleEndLevelPanel levelPanel;
        [SerializeField] private List<CapitalUpgradePreviewSlot> slots;

        protected override void Start()
        {
            base.Start();
            StartButtons();
            PrepareForEvents();
        }

        private void StartButtons()
        {
            // AddTo(this) disposes each subscription when this GameObject is destroyed.
            confirmButton.OnClickAsObservable().Subscribe(_ => Confirm()).AddTo(this);
            closeButton.OnClickAsObservable().Subscribe(_ => Hide()).AddTo(this);
        }

        private void PrepareForEvents()
        {
            this.GetWorldBlackboardService().CycleEndPopupRequested.Subscribe(_ => Show()).AddTo(this);
        }

        /// <summary>
        /// All content is filled before AnimateShow so the popup appears already populated.
        /// </summary>
        private void Show()
        {
            SetUpSlots();
            SetUpLevelPanel();
            SetUpDesc();
            AnimateShow();
        }

        private void SetUpLevelPanel() => levelPanel.SetUp();

        private void SetUpSlots()
        {
            var index = 0;
            // Each unlocked upgrade name is resolved through settings; slots beyond the count are
            // hidden.
            foreach (var name in MB.MetaStateService.Capital.currentCycleUnlockedUpgrades)
                this.GetOrCreate(slots, index++).SetUp(MB.Settings.GetCapitalUpgrade(name));
            this.HideRest(slots, index);
        }

        protected override GameObject GetMainParent() => content.gameObject;

        /// <summary>
        /// The phase is sent before Hide, so listeners receive AnimationRequested before
        /// CycleEndPopupClosed.
        /// </summary>
        private void Confirm()
        {
            this.GetWorldBlackboardService().OnCycleEndPhase.OnNext(CycleEndPhase.AnimationRequested);
            Hide();
        }

        /// <summary>
        /// Every close path, including the close button and Confirm, announces the closing before
        /// the base hide runs.
        /// </summary>
        public override void Hide()
        {
            this.GetWorldBlackboardService().CycleEndPopupClosed.OnNext(Unit.Default);
            base.Hide();
        }

        private void SetUpDesc()
        {
            desc.text = GetText("WorldUI_CycleEnd_Description_Short");
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(confirmButton, out confirmButton, "Content/Confirm");
            this.EnsureComponent(desc, out desc, "Content/Desc");
            this.EnsureComponent(closeButton, out closeButton, "Content/CloseButton");
            this.EnsureComponent(levelPanel, out levelPanel, "Content/ExpPanel");
            this.EnsureArray(slots, out slots);
        }
    }
}
