/*
 * Displays one simple seasonal effect as a clickable icon. The icon is greyscale and at normal
 * scale unless the effect's minimum hostility is reached and its season is current. Its frame is
 * green or red by positivity, and it shows either the season icon (reached) or the year icon (not
 * reached) together with the minimum hostility number. Hovering shows the shared tooltip given in
 * SetUp. Clicking opens the season effects wiki topic unless a tutorial is active. With
 * showCharging set, the progress overlay follows the effect's activation every frame.
 */
using Rendania.Model;
using Rendania.View.UI;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD.SeasonConditions
{
    public class SeasonSimpleEffectSlot : GameMB, ISlot
    {
        [SerializeField] Image icon;
        [SerializeField] Image frame;
        [SerializeField] Image seasonIcon;
        [SerializeField] Image progressBar;
        [SerializeField] Button button;
        [SerializeField] TMPro.TMP_Text levelText;
        [SerializeField] GameObject yearIconParent;
        [SerializeField] GameObject seasonIconParent;
        [SerializeField] TooltipTrigger tooltipTrigger;
        [Header("Manual Refs")]
        [SerializeField] bool showCharging;
        [SerializeField] Sprite positiveFrame;
        [SerializeField] Sprite negativeFrame;
        [SerializeField] float activeScale = 1.5f;

        SimpleSeasonalEffectModel model;
        SeasonSimpleEffectTooltip tooltip;

        void Start()
        {
            StartTooltipTrigger();
            StartButton();
        }

        void StartTooltipTrigger()
        {
            tooltipTrigger.OnPointerEnter.Subscribe(_ => ShowTooltip());
            tooltipTrigger.OnPointerExit.Subscribe(_ => HideTooltip());
        }

        void StartButton()
        {
            button.AddCallback(OnClick);
        }

        /// <summary>
        /// Stores the model and the shared tooltip that the hover handlers and Update read.
        /// SetAsLast moves the slot to the end of its siblings, so reused slots follow the order of
        /// SetUp calls.
        /// </summary>
        public void SetUp(SimpleSeasonalEffectModel model, SeasonSimpleEffectTooltip tooltip)
        {
            this.model = model;
            this.tooltip = tooltip;

            SetUpIcon();
            SetUpFrame();
            SetUpScale();
            SetUpSeasonIcon();
            SetAsLast();
            SetActive(true);
        }

        void SetUpIcon()
        {
            icon.sprite = model.effect.GetIcon();
            // A null material restores the default UI material; inactive effects get the dark
            // greyscale material.
            icon.material = IsEffectActive() ? null : MB.Prefabs.UIDarkGreyscaleMaterial;
        }

        void SetUpFrame()
        {
            frame.sprite = GetFrameSprite();
            frame.color = GetFrameColor();
            // The progress bar takes the same green or red as the frame.
            progressBar.SetWithoutAlpha(GetFrameColor());
        }

        void SetUpScale()
        {
            // Every slot's scale is reset here, since slots are reused. With activeScale 1.5, an
            // active slot becomes 1.5x and all others become 1x.
            var scale = IsEffectActive() ? activeScale : 1f;
            transform.localScale = new Vector3(scale, scale, scale);
        }

        void SetUpSeasonIcon()
        {
            var isReached = SeasonEffectsService.IsReached(model);

            levelText.text = SeasonEffectsService.GetMinHostility(model).ToString();
            seasonIcon.sprite = MB.Prefabs.GetIconFor(model.season);
            // Exactly one of the two markers is shown: the year icon until the hostility minimum
            // is reached, then the season icon.
            yearIconParent.SetActive(!isReached);
            seasonIconParent.SetActive(isReached);
        }

        void ShowTooltip()
        {
            tooltip.Show(RectTransform, model);
        }

        void HideTooltip()
        {
            tooltip.Hide(RectTransform);
        }

        Sprite GetFrameSprite() => model.effect.IsPositive ? positiveFrame : negativeFrame;
        Color GetFrameColor() => model.effect.IsPositive ? Colors.LightGreen : Colors.LightRed;

        bool IsEffectActive()
        {
            return SeasonEffectsService.IsReached(model) && CalendarService.Season == model.season;
        }

        void OnClick()
        {
            // While a tutorial is active, a click only plays the failed-click sound.
            if (MB.TutorialService.IsActive()) PlayFailedClickSound();
            else MB.BlackboardService.WikiTopicRequested.OnNext(MB.Settings.seasonEffectsTopic);
        }

        void Update()
        {
            // Update does nothing until SetUp has provided a model.
            if (showCharging && model!= null)
            {
                UpdateProgress();
            }
        }

        void UpdateProgress()
        {
            progressBar.enabled = SeasonEffectsService.IsCharging(model.Name);
            // The fill is inverted: an activation progress of 0.25 leaves 0.75 of the bar filled.
            progressBar.fillAmount = 1 - SeasonEffectsService.GetActivationProgress(model.Name);
        }

        void EditorSetUp()
        {
            this.EnsureComponent(button, out button);
            this.EnsureComponent(tooltipTrigger, out tooltipTrigger);
            this.EnsureComponent(icon, out icon, "Icon");
            this.EnsureComponent(frame, out frame, "Frame");
            this.EnsureComponent(progressBar, out progressBar, "Icon/Progress");
            EnsureComponent(yearIconParent, out yearIconParent, "YearIcon");
            EnsureComponent(seasonIconParent, out seasonIconParent, "SeasonIcon");
            this.EnsureComponent(seasonIcon, out seasonIcon, "SeasonIcon/Icon");
            this.EnsureComponent(levelText, out levelText, "LevelIcon/Text");
        }
    }
}
