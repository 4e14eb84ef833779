/*
 * Shows a grace-period countdown while the reputation service reports a penalty to lose and the
 * game is not finished, and hides it otherwise. Showing plays a start sound. Each update redraws
 * the remaining time and plays a tick whenever the whole second drops.
 */
using UnityEngine;
using TMPro;

namespace Rendania.View.HUD.Reputation
{
    public class GracePeriodTimer : GameMB
    {
        [SerializeField] private TMP_Text counter = default;

        private float lastGracePeriodLeft;

        private void Start()
        {
            SetUpUpdate(SelfUpdate, false);
            SetUpUpdate(UpdateCounter, true);
        }

        private void SelfUpdate()
        {
            // Hiding is checked first, so a finished game hides the timer even if a penalty is
            // pending.
            if (ShouldHide())
            {
                Hide();
                return;
            }

            if (ShouldShow())
            {
                Show();
                return;
            }
        }

        private bool ShouldShow()
        {
            if (ReputationService.IsGameFinished())
                return false;
            return !ActiveSelf && ReputationService.HasReputationPenaltyToLoose();
        }

        private bool ShouldHide()
        {
            if (ReputationService.IsGameFinished())
                return true;
            return ActiveSelf && !ReputationService.HasReputationPenaltyToLoose();
        }

        private void Show()
        {
            // Seeded here so the first counter update after showing compares against the current
            // value and does not tick.
            lastGracePeriodLeft = StateService.GameObjectives.gracePeriodLeft;
            SoundsManager.PlaySoundEffect(Sounds.GracePeriodStart);
            SetActive(true);
        }

        private void Hide()
        {
            SetActive(false);
        }

        private void UpdateCounter()
        {
            float left = Mathf.Max(0, StateService.GameObjectives.gracePeriodLeft);

            // Ticks when the whole-second part drops, for example from 5.2 to 4.9. Negative time
            // is clamped to 0 first.
            if ((int)left < (int)lastGracePeriodLeft)
                SoundsManager.PlaySoundEffect(Sounds.GracePeriodTick);

            counter.text = RichTextService.GetMinSecTimer(left);

            lastGracePeriodLeft = left;
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(counter, out counter, "Timer/Counter");
        }
    }
}
