/*
 * Shows a meta reward as an icon, with an interact button visible only when the reward allows
 * interaction, and opens the shared model tooltip on hover. A flag records whether the tooltip was
 * opened here, so disabling the slot closes it only in that case.
 */
using Rendania.Model.Meta;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.View.HUD {
    public class MetaRewardSimpleSlot : GameMB, IPointerEnterHandler, IPointerExitHandler {

        [SerializeField] Image icon;
        [SerializeField] Button interactButton;

        MetaRewardModel model;
        bool showingTooltip;

        void Start() {
            interactButton.AddCallback(OnPreviewClicked);
        }

        public void SetUp(MetaRewardModel model) {
            this.model = model;
            SetIcon(model.Icon);
            SetUpInteractButton();
            SetActive(true);
        }

        void SetUpInteractButton() {
            interactButton.SetActive(model.CanInteract);
        }

        void SetIcon(Sprite sprite) {
            icon.sprite = sprite;
        }

        public void OnPointerEnter(PointerEventData eventData) {
            ShowTooltip();
        }

        public void OnPointerExit(PointerEventData eventData) {
            HideTooltip();
        }

        void OnDisable() {
            if (showingTooltip) {
                HideTooltip();
            }
        }

        void ShowTooltip() {
            showingTooltip = true;
            // The null-conditional call skips the show when no model tooltip is returned, but the
            // flag is still set.
            GetTooltip()?.Show(
                RectTransform,
                model.DisplayName,
                model.label.ToString(),
                model.Description,
                model.Icon,
                GetTooltipSettings()
            );
        }

        void HideTooltip() {
            GetTooltip()?.Hide(RectTransform);
            showingTooltip = false;
        }

        /// <summary>
        /// Fetched on every show and hide instead of cached, so hiding targets whatever instance
        /// the service returns at that moment.
        /// </summary>
        ModelTooltip GetTooltip() => MB.TooltipsService.Get<ModelTooltip>();

        TooltipSettings GetTooltipSettings() => GetComponent<TooltipSettingsOverride>()?.settings;

        /// <summary>
        /// Wired to the button in Start. The button is visible only when CanInteract was true at
        /// SetUp.
        /// </summary>
        void OnPreviewClicked() => model.Interact();

        protected virtual void EditorSetUp() {
            this.EnsureComponent(icon, out icon, "Icon");
            this.EnsureComponent(interactButton, out interactButton, "PreviewButton");
        }
    }
}
