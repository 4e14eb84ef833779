/*
 * Menu panel that offers a feature vote. It starts hidden, and once the meta controller is ready
 * it checks the config, build type and player level, then downloads the vote JSON from the
 * configured bucket. A vote that exists, is not yet completed and lies inside its time window is
 * handed to VotingPopup to preload images, and the panel then shows the days left. Clicking opens
 * the popup, and the panel hides when the popup reports a cast vote.
 */
using Rendania.Model.Configs;
using System;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Rendania.Voting
{
    public class VotingPanel : MB
    {
        [SerializeField] private Button button;
        [SerializeField] private TMP_Text timeText;
        [SerializeField] private TMP_Text buttonText;
        [SerializeField] private VotingPopup popup;

        private VotingData data;
        private VotingConfig Config => Settings.votingConfig;

        private void Start()
        {
            StartButton();
            CallWhenMetaControllerReady(CheckForActivation);
            // Stays hidden unless PrepareData later finds a valid vote; every early return in
            // CheckForActivation leaves it hidden.
            SetActive(false);
        }

        private void CheckForActivation()
        {
            if (!Config.enabled)
                return;
            if (Build.isExperimental || Build.isDemo)
                return;
            if (MetaStateService.Level.level < Config.minLevel)
                return;
            PrepareData().Forget();
        }
        
        private void StartButton()
        {
            button.onClick.AddListener(ShowPopup);
        }

        private async UniTaskVoid PrepareData()
        {
            // A failed download leaves data null, which IsValidVoting rejects, so errors only keep
            // the panel hidden.
            await TryDownloadVotingData();
            if (!IsValidVoting(data))
            {
                Hide();
                return;
            }
            
            popup.Prepare(data);
            SetUpTimeLeft();
            Show();
        }

        private async UniTask TryDownloadVotingData()
        {
            try
            {
                data = await DownloadVotingData();
            }
            catch (Exception e)
            {
                Log.Warning($"Downloading voting data failed. {e.Message}");
                data = null;
            }
        }

        private async UniTask<VotingData> DownloadVotingData()
        {
            // Plain concatenation: the URL is bucketUrl followed directly by the file name.
            UnityWebRequest request = UnityWebRequest.Get(Settings.votingConfig.bucketUrl + GetFileName());
            try
            {
                // Cancelled if this object is destroyed; any exception reaches
                // TryDownloadVotingData, and the request is disposed in finally on every path.
                await request.SendWebRequest().ToUniTask(cancellationToken: GetDestroyToken());
                string text = request.downloadHandler.text;
                // An empty body gives null without attempting to parse.
                return string.IsNullOrEmpty(text) ? null : JSON.FromJson<VotingData>(text);
            }
            finally
            {
                request?.Dispose();
            }
        }

        private static string GetFileName()
        {
            // The dev file is used only when both the config flag and debug mode are on.
            return Settings.votingConfig.useDevFileName && IsDebugMode ? Settings.votingConfig.dataDevFileName : Settings.votingConfig.dataFileName;
        }

        private bool IsValidVoting(VotingData data)
        {
            // Returns false before MetaStateService is read for completed votes.
            if (MetaController == null)
                return false;
            if (data == null)
                return false;
            if (MetaStateService.Marketing.completedVotes.Contains(data.voteId))
                return false;

            // Both bounds are exclusive and compared against UTC now.
            return TimeService.UtcNow > data.startDate && TimeService.UtcNow < data.endDate;
        }

        private void ShowPopup()
        {
            ShowPopupAsync().Forget();
        }

        private async UniTaskVoid ShowPopupAsync()
        {
            // Disabled while the popup is open so a second click cannot start another Show;
            // re-enabled after either outcome.
            button.interactable = false;
            if (await popup.Show())
                Hide();
            button.interactable = true;
        }

        private void SetUpTimeLeft()
        {
            // Days is whole days, truncated; e.g. 1 day 23 hours left shows 1, and anything under
            // a day uses the today text.
            TimeSpan result = data.endDate - TimeService.UtcNow;
            int days = result.Days;
            timeText.text = days > 0 ? GetText("MenuUI_VotingPanel_Time", days) : GetText("MenuUI_VotingPanel_Time_Today");
        }
        
        private void Hide()
        {
            // Guards calls that arrive after an await finishing once this object is already
            // destroyed.
            if (Destroyed)
                return;
            SetActive(false);
        }

        private void Show()
        {
            if (Destroyed)
                return;
            SetActive(true);
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(button, out button, "Button");
            this.EnsureComponent(timeText, out timeText, "TimePanel/Text");
            this.EnsureComponent(buttonText, out buttonText, "Button/Text");
        }
    }
}
