/*
 * Loads a clip paused on its first frame and toggles playback when either the play button or the
 * video surface is clicked. The play button is shown while paused and hidden while playing.
 */
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;
using TMPro;
using UniRx;
using System;
using Rendania.Buildings;
using Cysharp.Threading.Tasks;
using DG.Tweening;

namespace Rendania.View.UI.Wiki
{
    public class VideoPlayerController : MB
    {
        [SerializeField] private VideoPlayer videoPlayer;
        [SerializeField] private Button videoButton;
        [SerializeField] private Button playButton;

        private void Start()
        {
            StartButtons();
        }

        private void StartButtons()
        {
            playButton.OnClickAsObservable().Subscribe(_ => SwitchVideo()).AddTo(this);
            videoButton.OnClickAsObservable().Subscribe(_ => SwitchVideo()).AddTo(this);
        }

        public void SetUp(VideoClip video)
        {
            // Not awaited: the panel and play button appear immediately while the clip loads.
            SetUpVideo(video).Forget();

            SetUpPlayButton();

            SetActive(true);
        }

        private void SetUpPlayButton()
        {
            playButton.SetActive(true);
        }

        public void Hide()
        {
            SetActive(false);
        }

        private async UniTask SetUpVideo(VideoClip video)
        {
            // Stops any running clip before the new one is assigned.
            if (videoPlayer.isPlaying)
                videoPlayer.Stop();

            videoPlayer.clip = video;
            // Starts playback only to get the first frame displayed, then pauses once isPlaying
            // turns true, leaving a still preview under the play button.
            await Tasks.Yield(this.GetDestroyToken());
            videoPlayer.Play();
            await Tasks.Yield(this.GetDestroyToken());
            // If the component is destroyed first, its destroy token is passed to each wait so the
            // sequence can stop.
            await Tasks.WaitUntil(() => videoPlayer.isPlaying, this.GetDestroyToken());
            videoPlayer.Pause();
        }

        private void SwitchVideo()
        {
            // Both buttons share this toggle, so a click on the playing video pauses it and brings
            // back the play button.
            if (IsPlaying())
            {
                playButton.SetActive(true);
                videoPlayer.Pause();
            }
            else
            {
                playButton.SetActive(false);
                videoPlayer.Play();
            }
        }

        private bool IsPlaying() => videoPlayer.isPlaying;

        private void EditorSetUp()
        {
            this.EnsureComponent(videoPlayer, out videoPlayer);
            this.EnsureComponent(videoButton, out videoButton);
            this.EnsureComponent(playButton, out playButton, "PlayButton");
        }
    }
}
