/*
 * Popup that shows one slot per voting feature and reports through a UniTask whether the player
 * voted. Prepare starts downloading every feature image in the background. Show waits until all
 * images have arrived, fills the slots and awaits a completion source that a confirmed vote sets
 * to true and the close button sets to false. A confirmed vote is sent to analytics and its id
 * stored as completed before the popup hides.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Cysharp.Threading.Tasks;
using Rendania.View.Popups;

namespace Rendania.Voting
{
    public class VotingPopup : Popup
    {
        [SerializeField] private Button closeButton;
        [SerializeField] private List<VotingPopupSlot> slots;

        private VotingData votingData;
        private Sprite[] images;
        /// <summary>
        /// Replaced on each Show; vote and close both use TrySetResult, so only the first outcome
        /// counts.
        /// </summary>
        private UniTaskCompletionSource<bool> completionSource;

        protected override void Start()
        {
            base.Start();
            StartButton();
        }

        private void StartButton()
        {
            closeButton.onClick.AddListener(CloseWithoutVoting);
        }

        public void Prepare(VotingData votingData)
        {
            this.votingData = votingData;
            PrepareImages(votingData);
        }

        public async UniTask<bool> Show()
        {
            // Prepare must run first, since the image check reads votingData and images.
            if (!ImagesReady())
                await WaitForImages();
            PrepareCompletionSource();
            SetUpSlots();
            AnimateShow();
            return await completionSource.Task;
        }

        private void PrepareCompletionSource()
        {
            completionSource = new UniTaskCompletionSource<bool>();
        }

        private void SetUpSlots()
        {
            int index = 0;
            // index walks featuresData and images together; slots beyond the feature count are
            // hidden.
            foreach (var _ in votingData.featuresData)
                this.GetOrCreate(slots, index).SetUp(votingData.featuresData[index], images[index++], OnVoted);
            this.HideRest(slots, index);
        }

        private UniTask WaitForImages()
        {
            return Tasks.WaitUntil(ImagesReady, GetDestroyToken());
        }

        private bool ImagesReady()
        {
            // An image still null keeps this false, so Show keeps waiting until it arrives or the
            // popup is destroyed.
            return images.Length == votingData.featuresData.Length && images.All(s => s != null);
        }

        private void OnVoted(VoteFeatureData featureData)
        {
            OnVotedAsync(featureData).Forget();
        }

        private async UniTask OnVotedAsync(VoteFeatureData featureData)
        {
            // Declining the confirmation leaves the popup open and the completion source unset.
            if (!await GetDecisionPopup().Show(GetText("MenuUI_SkipTutorial_PopupHeader"), GetText("MenuUI_VotingPopup_Confirm_Desc", GetText(featureData.nameKey))))
                return;

            AnalyticsService.Voting.Vote(votingData.voteId, featureData.featureId);
            // Storing the vote id makes VotingPanel.IsValidVoting reject this vote from then on.
            MetaStateService.Marketing.completedVotes.Add(votingData.voteId);
            completionSource.TrySetResult(true);
            Hide();
        }

        private void PrepareImages(VotingData votingData)
        {
            // Each download writes only its own index, so the order in which they finish does not
            // matter.
            images = new Sprite[votingData.featuresData.Length];
            for (var i = 0; i < votingData.featuresData.Length; i++)
                DownloadImage(votingData.featuresData[i].imageName, i).Forget();
        }

        private async UniTask DownloadImage(string imageName, int index)
        {
            images[index] = await ImageService.GetImage(GetUrlFor(imageName));
        }

        private string GetUrlFor(string imageName)
        {
            return Settings.votingConfig.bucketUrl + imageName;
        }

        public void CloseWithoutVoting()
        {
            completionSource.TrySetResult(false);
            Hide();
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(closeButton, out closeButton, "Content/Close");
            this.EnsureArray(slots, out slots);
            Hide();
        }
    }
}
