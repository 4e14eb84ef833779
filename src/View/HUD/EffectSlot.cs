/*
 * Shows one effect as an icon with a frame and amount, plus an optional description, name, glow
 * and interaction button, and opens a tooltip for it on hover. Each SetUp overload ends in the
 * virtual SetUp(EffectModel), which refreshes every element and activates the slot. While a
 * tooltip is open the slot records the model it belongs to, so each PreviewStart is matched by a
 * PreviewEnd on that same model. This happens whether the pointer leaves, the slot is reused for
 * another effect or the slot is disabled. The nested helper chooses which tooltip type to open.
 */
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.Effects;
using Rendania.Model.State;
using Rendania.Services;
using Rendania.View.HUD.Construction;
using Rendania.WorldMap;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.View.HUD {
    public class EffectSlot : GameMB, IPointerEnterHandler, IPointerExitHandler, ISlot, IMB {

        [SerializeField] Image icon;
        [SerializeField] Image frame;
        [SerializeField] TextPlate amountText;

        [Header("Settings")]
        [SerializeField] bool disableTooltip;
        [SerializeField] bool frameColorByPositive;
        [SerializeField] bool disableFrameColoring;
        [SerializeField] bool addTooltipFootnote;

        [Header("Optional Elements")]
        [SerializeField] Button interactionButton;
        [SerializeField] Image frameBG;
        [SerializeField] Image glow;
        [SerializeField] TMPro.TMP_Text desc;
        [SerializeField] TMPro.TMP_Text displayName;

        protected EffectModel model;
        /// <summary>
        /// The model whose preview the last ShowTooltip started. It is null when this slot has no
        /// tooltip open.
        /// </summary>
        EffectModel shownOnTooltip;
        /// <summary>
        /// The context passed to PreviewStart and PreviewEnd. The overloads without context leave
        /// the previous values in place, which start as defaults.
        /// </summary>
        EffectContextType contextType;
        int contextId;
        EffectSlotTooltipHelper tooltipHelper = new EffectSlotTooltipHelper();


        void Start() {
            if (interactionButton != null) {
                interactionButton.AddCallback(OnInteractionClicked);
            }
        }

        public virtual void SetUp(EffectModel model) {
            this.model = model;
            SetUpIcon();
            SetUpFrame();
            SetUpAmount();
            SetUpDesc();
            SetUpName();
            SetUpInteractionIcon();
            // Runs after the model has been replaced, so an open tooltip for the old effect is
            // closed and its preview ended.
            TryHidingTooltip();
            SetActive(true);
        }

        public void SetUp(EffectModel model, EffectContextType contextType, int contextId) {
            this.contextType = contextType;
            this.contextId = contextId;
            SetUp(model);
        }

        public void SetUp(EffectModel model, bool isPositive) {
            SetUp(model);
            // Glow is set after the base set-up. The other overloads leave the glow colour
            // unchanged.
            SetUpGlow(isPositive);
        }

        void SetUpAmount() {
            amountText.SetText(model.GetAmountText());
        }

        void SetUpIcon() => icon.sprite = model.GetIcon();

        void SetUpInteractionIcon() {
            if (interactionButton == null) {
                return;
            }
            interactionButton.SetActive(model.CanInteract);
        }

        void SetUpFrame() {
            if (disableFrameColoring) {
                return;
            }
            frame.color = GetFrameColor();
            if (frameBG != null) {
                // The background is shown only when the chosen frame colour is not fully
                // transparent.
                frameBG.SetActive(frame.color.a > 0f);
            }
        }

        Color GetFrameColor() {
            if (frameColorByPositive) {
                return model.IsPositive ? Settings.RewardColorCommonPositive : Settings.RewardColorCommonNegative;
            } else {
                return model.GetColor();
            }
        }

        void SetUpGlow(bool isPositive) {
            if (glow == null) {
                return;
            }
            glow.color = isPositive ? Prefabs.effectPositiveGlow : Prefabs.effectNegativeGlow;
        }

        void SetUpDesc() {
            if (desc == null) {
                return;
            }
            desc.SetText(GetDescription());
        }

        void SetUpName() {
            if (displayName == null) {
                return;
            }
            displayName.SetText(model.DisplayName);
        }

        string GetDescription() {
            // When footnotes are enabled and the footnote is not none, it is appended after a
            // space. Otherwise the plain description is used.
            return addTooltipFootnote && !model.GetTooltipFootnote().IsNone()
                ? model.Description + " " + model.GetTooltipFootnote()
                : model.Description;
        }

        public void SetDimmed(bool isDimmed) {
            icon.material = isDimmed ? Prefabs.UIGreyscaleMaterial : null;
        }

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData) {
            if (disableTooltip) {
                return;
            }
            ShowTooltip();
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData) {
            if (disableTooltip) {
                return;
            }
            HideTooltip();
        }

        void OnInteractionClicked() {
            // Interaction is checked again at click time, because the button's visibility was set
            // only during SetUp.
            if (!model.CanInteract) {
                return;
            }
            model.Interact();
        }

        void TryHidingTooltip() {
            // Hides only when the open tooltip belongs to a different model. Running SetUp again
            // with the same model leaves it open.
            if (shownOnTooltip != null && shownOnTooltip != model) {
                HideTooltip();
            }
        }

        void ShowTooltip() {
            shownOnTooltip = model;
            model.PreviewStart(contextType, contextId);
            tooltipHelper.ShowTooltip(RectTransform, GetTooltipSettings(), model, frameColorByPositive);
        }

        void HideTooltip() {
            tooltipHelper.HideTooltip(RectTransform);
            (shownOnTooltip ?? model).PreviewEnd(contextType, contextId);
            shownOnTooltip = null;
        }

        /// <summary>
        /// Null when no override component is attached, and that null is passed on as the tooltip
        /// settings.
        /// </summary>
        TooltipSettings GetTooltipSettings() => GetComponent<TooltipSettingsOverride>()?.settings;

        void OnDisable() {
            // Closing on disable means a slot hidden under the pointer does not leave its tooltip
            // open or its preview running.
            if (shownOnTooltip != null) {
                HideTooltip();
            }
        }

        protected virtual void EditorSetUp() {
            this.EnsureComponent(frameBG, out frameBG, "BG");
            this.EnsureComponent(icon, out icon, "Icon");
            this.EnsureComponent(interactionButton, out interactionButton, "PreviewButton");
            this.EnsureComponent(frame, out frame, "BG");
            this.EnsureComponent(amountText, out amountText, "Counter");
        }


        /// <summary>
        /// Chooses the tooltip for an effect and remembers the last one opened, so HideTooltip
        /// closes that same instance.
        /// </summary>
        public class EffectSlotTooltipHelper : Serviceable {

            Tooltip current;

            public void ShowTooltip(RectTransform rect, TooltipSettings settings, EffectModel effect, bool frameColorByPositive) {
                // Building and replace-building effects flagged for blueprint tooltips get the
                // build-button tooltip, but only while a game is active. All other effects fall
                // through to the generic effect tooltip.
                if (IsGameActive
                    && effect is BuildingEffectModel building
                    && building.showBlueprintTooltip) {
                    ShowBuilding(rect, settings, building.building);
                    return;
                }

                if (IsGameActive
                    && effect is ReplaceBuildingEffectModel replace
                    && replace.showBlueprintTooltip) {
                    ShowBuilding(rect, settings, replace.building);
                    return;
                }

                ShowDeafult(rect, settings, effect, frameColorByPositive);
            }

            void ShowDeafult(
                RectTransform rect,
                TooltipSettings settings,
                EffectModel effect,
                bool frameColorByPositive
            ) {
                var next = TooltipsService.Get<EffectTooltip>();
                next.Show(rect, settings, effect, frameColorByPositive);
                current = next;
            }

            void ShowBuilding(RectTransform rect, TooltipSettings settings, BuildingModel building) {
                var next = TooltipsService.Get<BuildButtonTooltip>();
                next.Show(rect, building, false, true, settings);
                current = next;
            }

            public void HideTooltip(RectTransform rect) {
                if (current != null) {
                    current.Hide(rect);
                }
            }
        }
    }
}
