/*
 * Presents one cycle effect. SetUp fills the icon and amount, colours the optional frame, fills
 * the optional description and then activates the slot. Hovering shows a model tooltip with the
 * effect's name, label, description and icon, unless tooltips are disabled in the inspector.
 * Disabling the slot closes any tooltip it opened. CycleEffectsPickSlot holds one of these slots
 * to display each choice.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Rendania.Model.Meta;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.View.World.HUD {
    public class CycleEffectSlot : WorldMB, IPointerEnterHandler, IPointerExitHandler {

        [SerializeField] Image icon;
        [SerializeField] TextPlate amountText;

        [Header("Optional Elements")]
        [SerializeField] TMP_Text desc;
        [SerializeField] Image frame;

        [Header("Settings")]
        [SerializeField] bool disableTooltip;
        /// <summary>
        /// Lets a slot keep its frame's own colour even when a frame is assigned.
        /// </summary>
        [SerializeField] bool colorFrame = true;

        CycleEffectModel model;
        bool showingTooltip;

        public virtual void SetUp(CycleEffectModel model) {
            this.model = model;
            SetUpIcon();
            SetUpFrame();
            SetUpAmount();
            SetUpDesc();

            SetActive(true);
        }

        void SetUpAmount() {
            amountText.SetText(model.GetAmountText());
        }

        void SetUpIcon() {
            icon.sprite = model.Icon;
        }

        void SetUpFrame() {
            // Skips colouring when no frame is assigned or colouring is turned off.
            if (frame == null || !colorFrame)
                return;

            frame.color = model.GetColor();
        }

        void SetUpDesc() {
            if (desc == null)
                return;

            desc.SetText(model.Description);
        }

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData) {
            // With disableTooltip set, both enter and exit return early, so showingTooltip is
            // never set.
            if (disableTooltip)
                return;

            ShowTooltip();
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData) {
            if (disableTooltip)
                return;

            HideTooltip();
        }

        void ShowTooltip() {
            showingTooltip = true;
            GetTooltip()?.Show(RectTransform, model.DisplayName, model.label.ToString(),
                model.Description, model.Icon, GetTooltipSettings());
        }

        void HideTooltip() {
            GetTooltip()?.Hide(RectTransform);
            showingTooltip = false;
        }

        ModelTooltip GetTooltip() => TooltipsService.Get<ModelTooltip>();

        TooltipSettings GetTooltipSettings() {
            // Read on every show; without the override component the settings argument is null.
            return GetComponent<TooltipSettingsOverride>()?.settings;
        }

        void OnDisable() {
            // Pointer exit does not arrive after the slot is disabled, so an open tooltip is
            // hidden here.
            if (showingTooltip)
                HideTooltip();
        }

        #region Editor

        void EditorSetUp() {
            this.EnsureComponent(icon, out icon, "Icon");
            this.EnsureComponent(frame, out frame, "Icon/Frame");
            this.EnsureComponent(amountText, out amountText, "Counter");
        }

        #endregion
    }
}
