/*
 * Shows the countdown of a glade's reward chase as a shrinking progress bar and a minute-second
 * timer. SetUp stores the glade state, listens for chase start and end events for that glade only,
 * and shows the bar only if a chase is already running. While active, every frame recomputes both
 * values from the state's start and end times and the current game time.
 */
using DG.Tweening;
using Rendania.Model.State;
using Rendania.View.Utils;
using TMPro;
using UniRx;
using UnityEngine;

namespace Rendania.Glades
{
    public class RewardChaseProgressBar : GameMB
    {
        [SerializeField] private SpriteProgressBar progressBar;
        [SerializeField] private TMP_Text counter;

        private GladeState state;

        public void SetUp(GladeState state)
        {
            this.state = state;
            PrepareForEvents();
            SetActive(state.hasRewardChase);
        }

        private void PrepareForEvents()
        {
            GameBlackboardService.OnRewardChaseStarted
                .Where(IsMatchingGlade)
                .Subscribe(_ => OnRewardChaseStarted())
                .AddTo(this);

            GameBlackboardService.OnRewardChaseEnded
                .Where(IsMatchingGlade)
                .Subscribe(_ => Deactivate())
                .AddTo(this);
        }

        private void Update()
        {
            UpdateProgressBar();
            UpdateCounter();
        }

        private void UpdateProgressBar()
        {
            var full = state.rewardChaseEnd - state.rewardChaseStart;
            // With start 100, end 160 and game time 130, full is 60 and left is 30/60, which gives
            // a fill of 0.5.
            var left = (state.rewardChaseEnd - GameTime) / full;
            progressBar.Set(left);
        }

        private void UpdateCounter()
        {
            counter.text = MB.RichTextService.GetMinSecTimer(state.rewardChaseEnd - GameTime);
        }

        private bool IsMatchingGlade(GladeState state)
        {
            return this.state == state;
        }

        private void OnRewardChaseStarted()
        {
            // Values are refreshed before activation so the first visible frame already shows
            // current numbers.
            Update();
            Activate();
        }

        private void EditorSetUp()
        {
            EnsureComponent(progressBar, out progressBar, "ProgressBar");
            EnsureComponent(counter, out counter, "Counter");
            // The bar is saved deactivated and appears only through SetUp or a chase start.
            Deactivate();
        }
    }
}
