/*
 * Shows a need's icon and, on hover, a model tooltip with its name, description and icon. A flag
 * records whether this slot opened the tooltip so disabling the slot hides it only then. SetUp and
 * EditorSetUp are virtual so subclasses can extend them.
 */
using Rendania.Model;
using UniRx;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace Rendania.View.UI.Wiki
{
    public class NeedPreviewSlot : MB
    {
        [SerializeField] private Image icon;
        [SerializeField] private TooltipTrigger trigger;

        private NeedModel model;
        /// <summary>
        /// Set when this slot opens the tooltip and cleared when it hides it, so OnDisable doesn't
        /// hide a tooltip owned by another slot.
        /// </summary>
        private bool showingTooltip;

        private void Start()
        {
            trigger.OnPointerEnter.Subscribe(_ => ShowTooltip()).AddTo(this);
            trigger.OnPointerExit.Subscribe(_ => HideTooltip()).AddTo(this);
        }

        public virtual void SetUp(NeedModel model)
        {
            this.model = model;

            SetUpIcon();

            SetActive(true);
        }

        private void SetUpIcon()
        {
            icon.sprite = model.presentation.GetIcon();
        }

        private void ShowTooltip()
        {
            showingTooltip = true;
            TooltipsService.Get<ModelTooltip>()
                ?.Show(RectTransform, model.DisplayName, model.Description, model.presentation.GetIcon());
        }

        private void HideTooltip()
        {
            TooltipsService.Get<ModelTooltip>()?.Hide(RectTransform);
            showingTooltip = false;
        }

        private void TryHidingTooltip()
        {
            if (showingTooltip)
                HideTooltip();
        }

        private void OnDisable()
        {
            // Without this, disabling the slot while hovered would leave its tooltip open, because
            // no exit event follows.
            TryHidingTooltip();
        }

        protected virtual void EditorSetUp()
        {
            this.EnsureComponent(icon, out icon, "Icon");
            this.EnsureComponent(trigger, out trigger);
        }
    }
}
