/*
 * Alert row in the monitors HUD. It shows a MonitorAlert and picks a severity-based default icon
 * when the alert has none. The tooltip text comes from a dynamic callback when one is set. During
 * tutorials a highlight sweeps across the row every blinkInterval seconds. The sweep timing is
 * stored on the alert itself, so a freshly shown slot resumes the sweep instead of restarting it.
 */
using Rendania.Services.Monitors;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;

namespace Rendania.View.HUD.Monitors
{
    public class MonitorsHUDSlot : BaseAlertHUDSlot
    {
        [Header("Blink Settings")]
        [SerializeField] private float blinkFrom = -180f;
        [SerializeField] private float blinkTo = 180f;
        [SerializeField] private Ease blinkEase = Ease.OutSine;
        [SerializeField] private float blinkDuration = 1f;
        /// <summary>
        /// Seconds between the start of one sweep and the start of the next.
        /// </summary>
        [SerializeField] private float blinkInterval = 5f;

        [SerializeField] private RectTransform blinkIcon = default;

        [Header("Icons")]
        [SerializeField] private Sprite defaultIcon = default;
        [SerializeField] private Sprite warningIcon = default;
        [SerializeField] private Sprite criticalIcon = default;

        private MonitorAlert alert;

        protected override void Start()
        {
            base.Start();

            CallWhenGameReady(StartBlink);
        }

        private void StartBlink()
        {
            // Outside tutorials the blink object's parent is hidden, and the per-frame blink check
            // is registered only inside tutorials.
            blinkIcon.SetParentActive(ShouldBlink());

            if (ShouldBlink())
                SetUpUpdate(UpdateBlink, true);
        }

        public void Show(MonitorAlert alert)
        {
            this.alert = alert;
            SetUp();
            // Runs after SetUp so the sweep resumes from the alert's last blink start.
            SetUpBlink();
        }

        protected override string GetText() => alert.text;

        protected override string GetDescription()
        {
            if (alert.dynamicDescriptionCallback != null)
                return alert.dynamicDescriptionCallback(alert);

            return alert.description;
        }

        protected override Sprite GetIcon()
        {
            if (alert.icon != null)
                return alert.icon;

            return GetDefaultIconFor();
        }

        protected override bool CanBeDismissed()
        {
            return alert.canBeDismissed;
        }

        protected override void OnClick()
        {
            ModeService.MonitorAlertClicked();
            alert.clickCallback(alert);
            HideTooltip();
        }

        private Sprite GetDefaultIconFor()
        {
            switch (alert.severity)
            {
                case AlertSeverity.Warning:
                    return warningIcon;
                case AlertSeverity.Critical:
                    return criticalIcon;
                default:
                    return defaultIcon;
            }
        }

        protected override void Dismiss() => MonitorsService.DismissAlert(alert);

        protected override float GetShowTime() => alert.showTime;

        private void UpdateBlink()
        {
            if (alert == null)
                return;

            // Waits until blinkInterval has passed since the later of the show time and the last
            // blink start. For example, with the alert shown at 10 and an interval of 5, the first
            // sweep starts at 15 and the next at 20.
            if (GameTimeService.UnscaledTime < GetBlinkStartTime() + blinkInterval)
                return;

            // Written to the alert so the timing survives the slot being reused or rebuilt.
            alert.lastBlinkStartTime = GameTimeService.UnscaledTime;
            SetUpBlink();
        }

        private void SetUpBlink()
        {
            if (!ShouldBlink())
                return;

            blinkIcon.SetAnchoredX(blinkFrom);
            blinkIcon.DOAnchorPosX(blinkTo, blinkDuration)
                .SetEase(blinkEase)
                .Goto(GetBlinkProgress(), true);
        }

        private float GetBlinkProgress()
        {
            // Fraction of blinkDuration elapsed since the last sweep began, clamped to 0..1, so an
            // old sweep jumps to its end.
            return Mathf.Clamp01((GameTimeService.UnscaledTime - alert.lastBlinkStartTime) / blinkDuration);
        }

        private float GetBlinkStartTime()
        {
            if (alert.showTime > alert.lastBlinkStartTime)
                return alert.showTime;

            return alert.lastBlinkStartTime;
        }

        private bool ShouldBlink()
        {
            return IsAnyTutorial();
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(blinkIcon, out blinkIcon, "Content/BG2/Mask/Blink");
        }
    }
}
