/*
 * Base for one row of the monitors HUD. Subclasses supply the icon, text, tooltip description,
 * show time and click or dismiss behaviour, and SetUp pushes these into the visuals and slides the
 * row in. A left click runs OnClick, while a right click and the hide button lead to Dismiss.
 * Hovering shows a shared SimpleTooltip with the description. The slide-in is timed from the
 * subclass's show time rather than from when SetUp runs, so a row rebuilt mid-animation resumes
 * where it was instead of restarting.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using TMPro;

namespace Rendania.View.HUD.Monitors
{
    public abstract class BaseAlertHUDSlot : GameMB,
        IPointerEnterHandler, IPointerExitHandler, ISlot
    {
        [Header("Animation")]
        [SerializeField] private bool animate = true;
        /// <summary>
        /// Anchored X the content starts from before it slides to 0.
        /// </summary>
        [SerializeField] private float hiddenPosX = -320;
        [SerializeField] private float animDuration = 1f;
        [SerializeField] private Ease animEase = Ease.OutBack;

        // Visuals
        [SerializeField] private RectTransform content = default;
        [SerializeField] private Image icon = default;
        [SerializeField] private TMP_Text contentText = default;
        [SerializeField] private MultiButton button = default;
        [SerializeField] private Button hideButton = default;
        [SerializeField] private TooltipSettingsOverride tooltipSettings = default;

        /// <summary>
        /// Set only while this slot has asked the shared tooltip to show, so OnDisable hides the
        /// tooltip only if this slot opened it.
        /// </summary>
        private bool showingTooltip;

        protected abstract Sprite GetIcon();
        protected abstract string GetText();
        protected abstract string GetDescription();
        protected abstract void OnClick();
        protected abstract void Dismiss();
        protected abstract bool CanBeDismissed();
        protected abstract float GetShowTime();

        protected virtual void Start()
        {
            button.AddListener(OnClick);
            // A right click goes through TryToDismiss, which checks CanBeDismissed. The hide
            // button calls Dismiss directly, because SetUpHideButton only shows it when dismissing
            // is allowed.
            button.AddRightListener(TryToDismiss);
            hideButton.AddCallback(Dismiss);
        }

        /// <summary>
        /// Subclasses call this after storing their data, since every getter it reaches reads that
        /// data. The slot is activated last, after its visuals are filled.
        /// </summary>
        protected void SetUp()
        {
            SetText();
            SetIcon();
            SetUpHideButton();
            Animate();
            SetActive(true);
        }

        private void SetUpHideButton()
        {
            hideButton.SetActive(CanBeDismissed());
        }

        private void SetText()
        {
            contentText.text = GetText();
        }

        private void SetIcon()
        {
            icon.enabled = GetIcon() != null;
            icon.sprite = GetIcon();
        }

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            // With an empty description there is no tooltip, and the pointer enter is not
            // forwarded to the button either.
            if (GetDescription().IsNone())
                return;

            ShowTooltip();
            button.OnPointerEnter(eventData);
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            HideTooltip();
            button.OnPointerExit(eventData);
        }

        protected void ShowTooltip()
        {
            showingTooltip = true;
            var tooltip = GetTooltip();
            tooltip?.Show(
                RectTransform,
                null,
                GetDescription(),
                tooltipSettings.settings);
        }

        protected void HideTooltip()
        {
            GetTooltip()?.Hide(RectTransform);
            showingTooltip = false;
        }

        private SimpleTooltip GetTooltip()
        {
            return TooltipsService.Get<SimpleTooltip>();
        }

        private void Animate()
        {
            // Rows shown longer ago than animDuration, or with animation off, snap straight to x
            // 0.
            if (!animate || HasFinishedAnimation())
            {
                content.SetAnchoredX(0);
                return;
            }

            content.SetAnchoredX(hiddenPosX);
            // Jumps the tween to the clamped elapsed fraction and plays on from there. For
            // example, shown at 10.0, now 10.4 and duration 1 gives 0.4.
            content.DOAnchorPosX(0, animDuration)
                .SetEase(animEase)
                .Goto(GetAnimationProgress(), true);
        }

        private bool HasFinishedAnimation()
        {
            return GameTimeService.UnscaledTime - GetShowTime() > animDuration;
        }

        private float GetAnimationProgress()
        {
            return Mathf.Clamp01((GameTimeService.UnscaledTime - GetShowTime()) / animDuration);
        }

        private void TryHidingTooltip()
        {
            if (showingTooltip)
            {
                HideTooltip();
            }
        }

        private void OnDisable()
        {
            TryHidingTooltip();
        }

        private void TryToDismiss()
        {
            if (CanBeDismissed())
                Dismiss();
        }

        protected virtual void EditorSetUp()
        {
            this.EnsureComponent(button, out button);
            this.EnsureComponent(tooltipSettings, out tooltipSettings);
            this.EnsureComponent(content, out content, "Content");
            this.EnsureComponent(icon, out icon, "Content/Icon");
            this.EnsureComponent(contentText, out contentText, "Content/Text");
            this.EnsureComponent(hideButton, out hideButton, "Content/HideButton");
        }
    }
}
