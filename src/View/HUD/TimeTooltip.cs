/*
 * Tooltip that counts down to an absolute game time, refreshed every frame, and hides itself once
 * that time has passed.
 */
using System;
using TMPro;
using UnityEngine;

namespace Rendania.View.HUD
{
    public class TimeTooltip : Tooltip
    {
        [SerializeField] private TMP_Text headerText;
        [SerializeField] private TMP_Text timeText;

        /// <summary>
        /// Absolute game time in seconds, not a duration; the remaining time is expectedTime minus
        /// GameTime.
        /// </summary>
        private float expectedTime;

        public void Show(RectTransform target, string header, float expectedTime)
        {
            headerText.text = header;
            Show(target, expectedTime);
        }

        public void Show(RectTransform target, float expectedTime)
        {
            this.expectedTime = expectedTime;
            Update();
            AnimateShow(target);
        }

        private void Update()
        {
            float timeLeft = GetTimeLeft();

            // Past the deadline the tooltip closes; exactly zero still shows 0:00.
            if (timeLeft < 0) {
                Hide();
                return;
            }
            
            // The m:ss format shows minutes and seconds only: 124.5 seconds left shows 2:04, and
            // hours are dropped, so 3700 shows 1:40.
            timeText.text = TimeSpan.FromSeconds(timeLeft).ToString(@"m\:ss");
        }

        private float GetTimeLeft()
        {
            return expectedTime - GameTime;
        }

        public void Hide()
        {
            SetActive(false);
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(headerText, out headerText, "Header");
            this.EnsureComponent(timeText, out timeText, "Time");
        }
    }
}
