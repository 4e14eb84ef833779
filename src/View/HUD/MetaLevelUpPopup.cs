/*
 * Displays a meta-progression level-up popup when a request arrives on the blackboard after the
 * meta controller is ready. Show stores the level and the caller's completion source, writes the
 * level text, hides the close button and starts an async reveal. The reveal waits for the show
 * animation, then shows the upgrades slot and each reward of the matching level entry in turn,
 * with a delay between them. Closing completes the caller's source, so whoever awaits it resumes
 * only after the player dismisses the popup.
 */
using Cysharp.Threading.Tasks;
using Rendania.Model.Meta;
using Rendania.View.HUD.Result;
using Rendania.View.Popups;
using System;
using System.Collections.Generic;
using System.Threading;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;


namespace Rendania.View.HUD {

    public class MetaLevelUpPopup : Popup {

        [SerializeField] TMP_Text levelText;
        [SerializeField] ProgressionSlot upgradesSlot;
        [SerializeField] Button closeButton;
        [SerializeField] List<MetaRewardSlot> rewardsSlots;

        [Header("Anims")]
        [SerializeField] float slotsDelay = .5f;

        int level;
        /// <summary>
        /// Cancels pending reveal delays; after each cancel it is replaced with a fresh source so
        /// later shows can still wait.
        /// </summary>
        CancellationTokenSource token = new CancellationTokenSource();
        UniTaskCompletionSource task;

        protected override void Start() {
            base.Start();

            StartButtons();
            CallWhenMetaControllerReady(PrepareForRequests);
        }

        void StartButtons() {
            closeButton.AddCallback(Hide);
        }

        void PrepareForRequests() {
            BlackboardService
                .LevelUpPopupRequested
                .Subscribe(Show)
                .AddTo(this);
        }

        void Show(LevelUpPopupRequest request) {
            level = request.level;
            task = request.task;

            SetUpLevelText();

            // The close button stays hidden until every reward has been revealed.
            SwitchCloseButton(false);
            SetUpRewards().Forget();

            AnimateShow();
        }

        void SetUpLevelText() {
            levelText.text = GetText("WorldUI_CapitalStructure_Level", level.ToString());
        }

        protected override GameObject GetMainParent() => content.gameObject;

        async UniTask SetUpRewards() {
            ResetAllSlots();
            // Example: with two rewards and the default delay of 0.5 seconds, the close button
            // appears posAnimDuration plus 1.5 seconds after Show.
            await Tasks.DelaySec(posAnimDuration, token.Token, true);

            upgradesSlot.Show();
            await WaitForSlot();

            int index = 0;
            foreach (var reward in GetPreviousLevel().rewards) {
                // GetOrCreate adds slots when a level has more rewards than the list already
                // holds.
                this.GetOrCreate(rewardsSlots, index++).Show(reward);
                await WaitForSlot();
            }

            SwitchCloseButton(true);
        }

        async UniTask WaitForSlot() {
            await Tasks.DelaySec(slotsDelay, token.Token, true);
        }

        void SwitchCloseButton(bool isOn) {
            closeButton.SetActive(isOn);
        }

        public override void Hide() {
            base.Hide();

            CancelToken();
            // TrySetResult does nothing if the source is already completed, so closing twice does
            // not throw.
            task.TrySetResult();
        }

        void OnDisable() {
            // Stops an unfinished reveal when the popup is disabled.
            CancelToken();
        }

        void CancelToken() {
            token?.Cancel();
            token = new CancellationTokenSource();
        }

        void ResetAllSlots() {
            this.HideRest(rewardsSlots, 0);
            upgradesSlot.SetActive(false);
        }

        LevelModel GetPreviousLevel() {
            // Levels are indexed from zero, so level 3 reads levels[2].
            return MB.IronmanService.MetaConfig.levels[level - 1];
        }

        #region Editor

        protected override void EditorSetUp() {
            base.EditorSetUp();
            this.EnsureComponent(levelText, out levelText, "Content/LevelText");
            this.EnsureComponent(upgradesSlot, out upgradesSlot, "Content/Rewards/Upgrades");
            this.EnsureComponent(closeButton, out closeButton, "Content/CloseButton");
            this.EnsureArray(rewardsSlots, out rewardsSlots);
        }

        #endregion
    }
}
