/*
 * Shows one building as a pickable HUD button. SetUp stores the model and click callback, fills
 * the name, icon, frame colour, optional counter and "new" highlight, and greys the icon out when
 * the building cannot be constructed. Left clicks pass the model to the callback only while
 * construction is possible, and right clicks publish a preview request. Hovering shows the build
 * tooltip and clears the new-building highlight. Start registers the button listeners once, so
 * SetUp can run again to reuse the slot for another model.
 */
using DG.Tweening;
using Rendania.Buildings;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.View.HUD {

    public class BuildingSlot : GameMB, ISlot, IPointerEnterHandler, IPointerExitHandler {

        [SerializeField] MultiButton button;
        [SerializeField] TMP_Text nameText;
        [SerializeField] Image icon;
        [SerializeField] Image highlight;
        [SerializeField] Image frame;
        [SerializeField] TooltipSettingsOverride tooltipSettings;

        [Header("Optional")]
        [SerializeField] TMP_Text counter;

        /// <summary>
        /// Callback supplied by SetUp; it receives the model on a successful left click.
        /// </summary>
        Action<BuildingModel> onClick;
        BuildingModel model;
        /// <summary>
        /// Records whether this slot opened the tooltip, so OnDisable only hides a tooltip it
        /// showed.
        /// </summary>
        bool showingTooltip;

        void Start() {
            button.AddListener(OnLeftClick);
            button.AddRightListener(OnRightClick);
        }

        public void SetUp(BuildingModel model, Action<BuildingModel> onClick) {
            this.onClick = onClick;
            this.model = model;

            SetUpText();
            SetUpIcons();
            SetUpFrame();
            SetUpHighlight();
            SetUpCounter();

            // Dimming is computed only here; it changes again only when SetUp runs again or
            // SetDimmed is called from outside.
            SetDimmed(!CanPick());
            SetActive(true);
        }

        void SetUpCounter() {
            if (counter == null)
                return;

            var amount = ConstructionService.GetAggregatedAmount(model);

            // Caps the display at one digit: 7 shows "7", while 10 or 12 shows "9+".
            counter.text = amount < 10 ? amount.ToString() : "9+";
        }

        void SetUpIcons() {
            icon.sprite = model.icon;
        }

        void SetUpFrame() {
            frame.color = model.Color;
        }

        void SetUpText() {
            nameText.text = model.displayName.Text;
        }

        public void OnLeftClick() {
            // Checked again at click time because construction may have become possible or
            // impossible since SetUp dimmed the slot.
            if (!CanPick()) {
                PlayFailedClickSound();
                return;
            }

            PlayRegularClickSound();
            onClick(model);
        }

        public void OnRightClick() {
            BlackboardService.OnBuildingPreviewRequested.OnNext(model);
        }

        public bool HasModel() => model != null;

        void SetUpHighlight() {
            // Buildings still listed as new get a fully opaque highlight; for any other building
            // the highlight is hidden.
            if (!GameContentService.NewBuildings.Contains(model)) {
                highlight.SetActive(false);
                return;
            }

            highlight.SetActive(true);
            highlight.SetAlpha(1);
        }

        void Unhighlight() {
            // The early return stops repeated hovers from restarting the fade or touching the
            // new-building list again.
            if (!highlight.IsActive())
                return;

            highlight.DOFade(0, 0.2f)
                .OnComplete(() => highlight.SetActive(false));

            // Once the model is removed, later SetUp calls on any slot no longer highlight this
            // building.
            GameContentService.NewBuildings.Remove(model);
        }

        public void OnPointerEnter(PointerEventData eventData) {
            ShowTooltip();
            eventData.Use();

            Unhighlight();
        }

        public void OnPointerExit(PointerEventData eventData) {
            HideTooltip();
            eventData.Use();
        }

        void OnDisable() {
            // Pointer exit does not arrive once the object is disabled, so an open tooltip is
            // closed here.
            if (showingTooltip)
                HideTooltip();
        }

        void ShowTooltip() {
            showingTooltip = true;

            GetTooltip()?.Show(RectTransform, model,
                showFootnote: true,
                showRecipes: false,
                tooltipSettings: tooltipSettings?.settings);
        }

        void HideTooltip() {
            GetTooltip()?.Hide(RectTransform);
            showingTooltip = false;
        }

        public void SetDimmed(bool isDimmed) {
            // A null material restores the Image's default rendering.
            icon.material = isDimmed ? Prefabs.UIGreyscaleMaterial : null;
        }

        bool CanPick() => ConstructionService.CanConstruct(model);

        Construction.BuildButtonTooltip GetTooltip() => TooltipsService.Get<Construction.BuildButtonTooltip>();

        #region Editor

        public void EditorSetUp() {
            this.EnsureComponent(tooltipSettings, out tooltipSettings, parent: null);
            this.EnsureComponent(counter, out counter, "Image/Counter/Text");
            this.EnsureComponent(button, out button, "Image");
            this.EnsureComponent(icon, out icon, "Image");
            this.EnsureComponent(frame, out frame, "Image/Frame");
            this.EnsureComponent(nameText, out nameText, "Image/Text");

            this.EnsureComponent(highlight, out highlight, "Highlight");
            // Editor setup leaves the highlight hidden and transparent until SetUpHighlight turns
            // it on.
            highlight.SetActive(false);
            highlight.SetAlpha(0);
        }

        #endregion
    }
}
