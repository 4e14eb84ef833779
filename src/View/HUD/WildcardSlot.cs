/*
 * Shows one wildcard building in the popup's grid and reports clicks back through the callback
 * given to SetUp. SetUp stores the model and callback, and fills the icon and name. It shows the
 * preview button only for workshops and institutions, and shows the reward alert when the
 * reputation rewards service flags the building as an order reward. It then sets the picked
 * highlight and activates the slot. Pointer enter and exit on the tooltip trigger show and hide
 * the build-button tooltip for the model.
 */
using System;
using Rendania.Buildings;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
    public class WildcardSlot : GameMB, ISlot
    {
        [SerializeField] Image icon;
        [SerializeField] TMP_Text nameText;
        [SerializeField] Button button;
        [SerializeField] Button previewButton;
        [SerializeField] UI.TooltipTrigger tooltipTrigger;

        [SerializeField] GameObject rewardAlert;
        [SerializeField] UIHighlight highlight;
        [SerializeField] TooltipSettingsOverride tooltipSettings;
        
        BuildingModel model;
        Action<WildcardSlot> onClick;

        void Start()
        {
            button.AddCallback(OnClick);
            previewButton.AddCallback(OnPreviewClicked);
            tooltipTrigger.OnPointerEnter.Subscribe(_ => ShowTooltip()).AddTo(this);
            tooltipTrigger.OnPointerExit.Subscribe(_ => HideTooltip()).AddTo(this);
        }

        public void SetUp(BuildingModel model, bool isPicked, Action<WildcardSlot> onClick)
        {
            this.model = model;
            this.onClick = onClick;

            SetUpIcon();
            SetUpTexts();
            SetUpPreview();
            SetUpRewardAlert();
            SetUpHighlight(isPicked);
            SetActive(true);
        }

        void SetUpIcon() => icon.sprite = model.icon;
        void SetUpTexts() => nameText.text = model.displayName.Text;
        void SetUpPreview() => previewButton.SetActive(IsPreviewSupported());
        /// <summary>
        /// The forced highlight reflects the picked state at setup; Pick and Unpick below change
        /// the highlight when the slot is clicked.
        /// </summary>
        void SetUpHighlight(bool isPicked) => highlight.SwitchForceHighlight(isPicked);
        /// <summary>
        /// The slot passes itself, so the popup can read its model and call Pick or Unpick on it.
        /// </summary>
        void OnClick() => onClick(this);
        
        void SetUpRewardAlert() =>
            rewardAlert.SetActive(GameMB.ReputationRewardsService.IsAnyOrderReward(model));

        bool IsPreviewSupported() => model is WorkshopModel || model is InstitutionModel;

        void OnPreviewClicked() =>
            MB.BlackboardService.OnBuildingPreviewRequested.OnNext(model);

        void ShowTooltip() =>
            MB.TooltipsService.Get<Construction.BuildButtonTooltip>()?
                .Show(RectTransform, model, false, true, tooltipSettings.settings);

        void HideTooltip() =>
            MB.TooltipsService.Get<Construction.BuildButtonTooltip>()?.Hide(RectTransform);

        public BuildingModel GetModel() => model;

        public void Pick() => highlight.Highlight();

        public void Unpick() => highlight.Unhighlight();

        void EditorSetUp()
        {
            this.EnsureComponent(tooltipTrigger, out tooltipTrigger);
            this.EnsureComponent(tooltipSettings, out tooltipSettings);
            this.EnsureComponent(highlight, out highlight);
            this.EnsureComponent(previewButton, out previewButton, "Preview");
            this.EnsureComponent(icon, out icon, "IconParent/Icon");
            this.EnsureComponent(nameText, out nameText, "Name/Text");
            this.EnsureComponent(button, out button, "Button");
            EnsureComponent(rewardAlert, out rewardAlert, "Alert");
        }
    }
}
