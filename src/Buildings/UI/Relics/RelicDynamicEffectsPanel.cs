/*
 * Shows a relic's effect tier change as the effects of the current side, the effects of the next
 * tier, and a countdown with a fill bar until the next change. SetUp records the current tier,
 * fills both slot lists and runs Update at once so the timer is filled before the first frame.
 * From then on Update refreshes the timer and invokes the owner's onChange when the investigation
 * has finished or the state's tier has passed the recorded one.
 */
using System;
using System.Collections.Generic;
using Rendania.Model;
using Rendania.Model.Effects;
using Rendania.View.HUD;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Buildings.UI.Relics
{
    public class RelicDynamicEffectsPanel : GameMB
    {
        [SerializeField] Image progressBar;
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
            lastTier = relic.state.currentDynamicEffect;
            SetUpSlots(relic);
            Update();
        }

        void SetUpSlots(Relic relic)
        {
            SetUpEffects(fromSlots, relic.model.effectsTiers[GetFromIndex(relic)].effect,
                EffectContextType.Building, relic.Id, false);
            // Reads currentDynamicEffect + 1, so a next tier must exist; RelicEffectsPanel sets
            // this panel up only when the last tier is not reached.
            SetUpEffects(toSlots, relic.model.effectsTiers[relic.state.currentDynamicEffect + 1].effect,
                EffectContextType.Building, relic.Id, false);
        }

        /// <summary>
        /// Example: with currentDynamicEffect 2 this gives index 3 when continuousTicks is above
        /// zero and 2 otherwise.
        /// </summary>
        static int GetFromIndex(Relic relic) =>
            relic.state.continuousTicks > 0
                ? relic.state.currentDynamicEffect + 1
                : relic.state.currentDynamicEffect;

        void Update()
        {
            UpdateTimer();
            CheckForChange();
        }

        void UpdateTimer()
        {
            // At the last tier there is no next change, so timer and bar keep their last values.
            if (relic.IsLastDynamicEffectReached())
            {
                return;
            }

            float left = CalculateTimeToChange();
            timerText.text = MB.RichTextService.GetMinSecTimer(left);
            // Fill is the elapsed fraction of the interval: 30 s left of a 120 s interval gives
            // 0.75.
            progressBar.fillAmount = 1f - left / relic.GetNextDynamicEffectsInterval();
        }

        void CheckForChange()
        {
            if (relic.IsInvestigationFinished() || lastTier < relic.state.currentDynamicEffect)
            {
                onChange.Invoke();
            }
        }

        float CalculateTimeToChange() => relic.state.nextDynamicEffectChange - GameTime;

        void EditorSetUp()
        {
            EnsureComponent(progressBar, out progressBar, path: "ProgressBar/Fill");
            EnsureComponent(timerText, out timerText, path: "ProgressBar/TimeText");
            EnsureArray(fromSlots, out fromSlots, path: "Left");
            EnsureArray(toSlots, out toSlots, path: "Right");
        }
    }
}
