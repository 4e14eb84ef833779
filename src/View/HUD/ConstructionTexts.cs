/*
 * Shows the two hint lines of the lower HUD while a building mode is active, driven entirely by
 * subscriptions made in Start. Turning moving mode on shows the default rotate and cancel hints,
 * and turning destruction mode on shows a destruction hint. Each new harvest request shows a
 * harvest or cancel-harvest hint. Switching the moving, harvest, destruction or construction mode
 * off hides the content. Every Show writes both texts, activates the content and replays a
 * scale-in tween from zero.
 */
using DG.Tweening;
using UniRx;
using UnityEngine;
using Rendania.Services;
using TMPro;

namespace Rendania.View.HUD {
    public class ConstructionTexts : GameMB {
        [SerializeField]
        Transform content;

        [SerializeField]
        TMP_Text upperText;

        [SerializeField]
        TMP_Text lowerText;

        [Header("Content Anim")]

        [SerializeField]
        Ease contentAnimEase = Ease.OutBack;

        [SerializeField]
        float contentAnimSpeed = 3;

        public void Start() {
            PrepareForMovingMode();
            PrepareForHarvestMode();
            PrepareForDestructionMode();
            PrepareForConstructionMode();
        }

        void PrepareForMovingMode() {
            // AddTo ties each subscription to this component, so the subscriptions end when it is
            // destroyed.
            ModeService.BuildingMovingMode
                .Where(isOn => isOn)
                .Subscribe(Show)
                .AddTo(this);

            ModeService.BuildingMovingMode
                .Where(isOn => !isOn)
                .Subscribe(Hide)
                .AddTo(this);
        }

        void PrepareForHarvestMode() {
            ModeService.HarvestMode
                .Where(isOn => !isOn)
                .Subscribe(Hide)
                .AddTo(this);

            // Null requests are filtered out, so only a real request replaces the texts; hiding is
            // left to harvest mode turning off.
            ResourcesService.CurrentHarvestRequest
                .Where(h => h != null)
                .Subscribe(ShowHarvesting)
                .AddTo(this);
        }

        void PrepareForDestructionMode() {
            ModeService.BuildingDestructionMode
                .Where(isOn => isOn)
                .Subscribe(ShowDestruction)
                .AddTo(this);

            ModeService.BuildingDestructionMode
                .Where(isOn => !isOn)
                .Subscribe(Hide)
                .AddTo(this);
        }

        void PrepareForConstructionMode() {
            // Construction mode only hides the texts here; showing them for it goes through the
            // public Show overloads.
            ModeService.BuildingConstructionMode
                .Where(isOn => !isOn)
                .Subscribe(Hide)
                .AddTo(this);
        }

        void ShowHarvesting(HarvestRequest request) {
            Show(GetHarvestingText(request));
        }

        void ShowDestruction() {
            Show(GetDestructionText());
        }

        public void Show() {
            Show(GetDefaultUpperText(), GetDefaultLowerText());
        }

        public void Show(string upper) {
            // When only an upper text is given, the lower line falls back to the cancel hint.
            Show(upper, GetDefaultLowerText());
        }

        public void Show(string upper, string lower) {
            upperText.text = upper;
            lowerText.text = lower;
            content.SetActive(true);

            AnimateContent();
        }

        void AnimateContent() {
            // Resetting the scale to zero makes every Show restart the pop-in, even when the
            // content is already visible.
            content.localScale = Vector3.zero;

            content
                .DOScale(1, 1 / contentAnimSpeed)
                .SetEase(contentAnimEase);
        }

        public void Hide() {
            content.SetActive(false);
        }

        string GetHarvestingText(HarvestRequest request) {
            // isCancel picks the cancel-harvesting key; both variants insert the left mouse button
            // label.
            return request.isCancel
                ? GetText("GameUI_LowerHUD_Texts_CancelHarvesting", InputService.GetLMBText())
                : GetText("GameUI_LowerHUD_Texts_Harvesting", InputService.GetLMBText());
        }

        string GetDestructionText() {
            return GetText("GameUI_LowerHUD_Texts_Destroy_Default");
        }

        string GetDefaultUpperText() {
            return GetText("GameUI_LowerHUD_Texts_Rotate", InputService.GetControlDisplayString(InputConfig.BuildingRotation));
        }

        string GetDefaultLowerText() {
            // The cancel hint takes two arguments: the bound cancel control and the right mouse
            // button label.
            return GetText("GameUI_LowerHUD_Texts_Cancel", InputService.GetControlDisplayString(InputConfig.Cancel), InputService.GetRMBText());
        }

        void EditorSetUp() {
            this.EnsureComponent(content, out content, "Content");
            this.EnsureComponent(upperText, out upperText, "Content/UpperText");
            this.EnsureComponent(lowerText, out lowerText, "Content/LowerText");

            content.SetActive(false);
        }
    }
}
