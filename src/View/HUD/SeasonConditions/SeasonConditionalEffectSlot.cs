/*
 * HUD icon for one conditional seasonal effect. Start wires the button click and the tooltip hover
 * once. SetUp can then be called with any model, because the handlers read the stored model and
 * tooltip fields. An effect counts as active when SeasonEffectsService reports it reached and the
 * calendar season equals the model's season. Active effects draw in full color at activeScale;
 * others use a greyscale material at scale 1. The frame sprite and color follow the effect's sign.
 * With showCharging set, Update refreshes the charging overlay every frame. A click opens the
 * season-effects wiki topic unless a tutorial is running.
 */
using Rendania.Model;
using Rendania.View.UI;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Rendania.View.HUD.SeasonConditions
{
  public class SeasonConditionalEffectSlot : GameMB, ISlot
  {
    [SerializeField] Image icon;
    [SerializeField] Image frame;
    [SerializeField] Image seasonIcon;
    [SerializeField] Image progressBar;
    [SerializeField] Button button;
    [SerializeField] TMP_Text levelText;
    [SerializeField] GameObject yearIconParent;
    [SerializeField] GameObject seasonIconParent;
    [SerializeField] TooltipTrigger tooltipTrigger;
    [SerializeField] float activeScale = 1.5f;

    [Header("Manual Refs")]
    [SerializeField] bool showCharging;
    [SerializeField] Sprite positiveFrame;
    [SerializeField] Sprite negativeFrame;

    ConditionalSeasonalEffectModel model;
    SeasonConditionalEffectTooltip tooltip;

    /// <summary>
    /// Runs once per component, so subscriptions are not repeated when SetUp is called again.
    /// </summary>
    void Start()
    {
      StartButton();
      StartTooltipTrigger();
    }

    private void StartTooltipTrigger()
    {
      tooltipTrigger.OnPointerEnter.Subscribe(ShowTooltip);
      tooltipTrigger.OnPointerExit.Subscribe(HideTooltip);
    }

    private void StartButton()
    {
      button.AddCallback(OnClick);
    }

    public void SetUp(ConditionalSeasonalEffectModel model, SeasonConditionalEffectTooltip tooltip)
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

    private void SetUpIcon()
    {
      icon.sprite = model.icon;
      // A null material returns the icon to default rendering; inactive effects get the dark
      // greyscale material.
      icon.material = IsEffectActive() ? null : Prefabs.UIDarkGreyscaleMaterial;
    }

    private void SetUpFrame()
    {
      frame.sprite = GetFrameSprite();
      frame.color = GetFrameColor();
      // The progress overlay takes the same sign-based color as the frame.
      progressBar.SetWithoutAlpha(GetFrameColor());
    }

    private void SetUpScale()
    {
      // With the default activeScale, an active effect is drawn at 1.5 times its normal size on
      // all three axes.
      float scale = IsEffectActive() ? activeScale : 1f;
      transform.localScale = new Vector3(scale, scale, scale);
    }

    private void SetUpSeasonIcon()
    {
      // levelText always shows the minimum hostility. Exactly one indicator is visible: the season
      // icon once the effect is reached, and the year icon before that.
      bool isSeasonReached = SeasonEffectsService.IsReached(model);
      levelText.text = SeasonEffectsService.GetMinHostility(model).ToString();
      seasonIcon.sprite = Prefabs.GetIconFor(model.season);
      yearIconParent.SetActive(!isSeasonReached);
      seasonIconParent.SetActive(isSeasonReached);

    }

    private void ShowTooltip()
    {
      tooltip.Show(RectTransform, model);
    }

    private void HideTooltip()
    {
      tooltip.Hide(RectTransform);
    }

    private Sprite GetFrameSprite()
    {
      if (!model.isPositive) return negativeFrame;
      return positiveFrame;
    }

    private Color GetFrameColor()
    {
      if (!model.isPositive) return Colors.LightRed;
      return Colors.LightGreen;
    }

    private bool IsEffectActive()
    {
      return SeasonEffectsService.IsReached(model) && CalendarService.Season == model.season;
    }

    private void OnClick()
    {
      // During a tutorial the click only plays the failed-click sound and requests no wiki topic.
      if (TutorialService.IsActive())
      {
        PlayFailedClickSound();
        return;
      }
      BlackboardService.WikiTopicRequested.OnNext(Settings.seasonEffectsTopic);
    }

    void Update()
    {
      // model stays null until SetUp has run, so no progress is read before then.
      if (showCharging && model != null)
        UpdateProgress();
    }

    private void UpdateProgress()
    {
      // The overlay is hidden while the effect is not charging, but its fill is still written.
      progressBar.enabled = SeasonEffectsService.IsCharging(model.Name);
      // The fill is inverted, so the overlay shrinks as activation nears: progress 0.25 gives a
      // fill of 0.75, and progress 1 empties it.
      progressBar.fillAmount = 1 - SeasonEffectsService.GetActivationProgress(model.Name);
    }

    private void EditorSetUp()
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
