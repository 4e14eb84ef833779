/*
 * Shows a relic's reward tier change: rewards of the current tier, rewards of the next one, and a
 * countdown with a slider until the next change. Tiers are read from the relic state rather than
 * the model. SetUp records the current tier, fills both lists and runs Update at once; Update then
 * refreshes the timer and invokes onChange when the investigation has finished or the reward tier
 * has passed the recorded one.
 */
using System;
using System.Collections.Generic;
using Rendania.View.HUD;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI.Relics
{
    public class RelicDynamicRewardsPanel : GameMB
    {
        [SerializeField] Slider progressBar;
        [SerializeField] TMP_Text timerText;

        [SerializeField] List<EffectSlot> fromSlots;
        [SerializeField] List<EffectSlot> toSlots;

        Relic relic;
        Action onChange;
        int lastTier;

        public void SetUp(Relic relic, Action onChange)
        {
            this.relic = relic;
            this.onChange = onChange;
            lastTier = relic.state.currentDynamicReward;
            SetUpSlots(relic);
            Update();
        }

        void SetUpSlots(Relic relic)
        {
            // Both lookups need currentDynamicReward + 1 to be a valid index into rewardsTiers.
            SetUpEffects(fromSlots, relic.state.rewardsTiers[relic.state.currentDynamicReward], false);
            SetUpEffects(toSlots, relic.state.rewardsTiers[relic.state.currentDynamicReward + 1], false);
        }

        void Update()
        {
            UpdateTimer();
            CheckForChange();
        }

        void UpdateTimer()
        {
            if (relic.IsLastDynamicRewardReached())
                return;

            float left = CalculateTimeToChange();
            timerText.text = MB.RichTextService.GetMinSecTimer(left);
            // The slider shows the elapsed fraction: 45 s left of a 90 s interval gives 0.5.
            progressBar.value = 1f - left / relic.GetNextDynamicRewardsInterval();
        }

        void CheckForChange()
        {
            if (relic.IsInvestigationFinished() || lastTier < relic.state.currentDynamicReward)
            {
                onChange.Invoke();
            }
        }

        /// <summary>
        /// Seconds from the current game time to the next tier; negative once that time has passed.
        /// </summary>
        float CalculateTimeToChange() => relic.state.nextDynamicRewardChange - GameTime;

        void EditorSetUp()
        {
            EnsureComponent(progressBar, out progressBar, path: "ProgressBar");
            EnsureComponent(timerText, out timerText, path: "ProgressBar/TimeText");
            EnsureArray(fromSlots, out fromSlots, path: "Left");
            EnsureArray(toSlots, out toSlots, path: "Right");
        }
    }
}
