/*
 * Shows one building offered as a reputation reward, in a slot that pops in with an animation.
 * SetUp stores the building, the slot's index and two callbacks, then fills the frame, icon,
 * texts, debug set label, preview button and alert. It then starts a scale animation and a delayed
 * particle effect, both staggered by index. While the pointer is over the slot, a building tooltip
 * is shown. Every frame, the pick button's interactable state is taken from
 * ReputationRewardsService for this index.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Rendania.Buildings;
using Rendania.Services;
using Rendania.View.HUD.Construction;
using Rendania.View.UI;
using System;
using TMPro;
using UniRx;
using UnityEngine;

namespace Rendania.View.HUD
{
  public class ReputationRewardSlot : GameMB
  {

    [Header("Anim")]
    [SerializeField] float initialDelay = .3f;
    [SerializeField] float delay = .3f;
    [SerializeField] float effectDelay = .1f;
    /// <summary>
    /// A rate, not a duration: the scale tween lasts 1/showSpeed seconds, so 2 gives 0.5s.
    /// </summary>
    [SerializeField] float showSpeed = 1;
    [SerializeField] Ease easing = Ease.OutBack;

    [SerializeField] UnityEngine.UI.Image frame;
    [SerializeField] UnityEngine.UI.Image icon;
    [SerializeField] TMP_Text nameText;
    [SerializeField] TMP_Text descText;
    [SerializeField] TMP_Text debugSetText;
    [SerializeField] UnityEngine.UI.Button button;
    [SerializeField] UnityEngine.UI.Button previewButton;

    [SerializeField] ParticleSystem effect;
    [SerializeField] TooltipTrigger tooltipTrigger;
    [SerializeField] GameObject rewardAlert;
    [SerializeField]
    TooltipSettingsOverride tooltipSettings;

    BuildingModel model;
    string set;
    /// <summary>
    /// Sets both the animation stagger and the option index checked in Update.
    /// </summary>
    int index;
    Action<BuildingModel> callback;
    Action<ReputationRewardSlot> onPreviewRequested;

    void Start()
    {
      button.AddCallback(OnClick);
      previewButton.AddCallback(OnPreviewClicked);

      tooltipTrigger.OnPointerEnter
        .Subscribe(_ => ShowTooltip())
        .AddTo(this);

      tooltipTrigger.OnPointerExit
        .Subscribe(_ => HideTooltip())
        .AddTo(this);
    }

    public void SetUp(BuildingModel model, string set, int index, bool showPreview, Action<BuildingModel> callback, Action<ReputationRewardSlot> onPreviewRequested)
    {
      this.model = model;
      this.set = set;
      this.index = index;
      this.callback = callback;
      this.onPreviewRequested = onPreviewRequested;

      SetUpFrame();
      SetUpIcon();
      SetUpTexts();
      SetUpSet();
      SetUpPreview(showPreview);
      SetUpRewardAlert();
      // The effect is hidden again on every SetUp. A reused slot does not keep showing the last
      // burst until its own delayed effect plays.
      HideEffect();
      Animate();
      SetActive(true);
    }

    void SetUpFrame()
    {
      frame.color = model.category.color;
    }

    void SetUpIcon()
    {
      icon.sprite = model.icon;
    }

    void SetUpTexts()
    {
      nameText.text = model.displayName.Text;
      descText.text = model.ListDescription;
    }

    void SetUpSet()
    {
      debugSetText.text = set;
      debugSetText.SetActive(MB.IsDebugMode);
    }

    void OnClick() => callback(model);

    void Animate()
    {
      // Starts from zero scale and grows to 1 after initialDelay + index*delay. With the defaults,
      // index 2 begins at 0.3 + 2*0.3 = 0.9s.
      transform.localScale = Vector3.zero;
      transform.DOScale(1, 1 / showSpeed).SetDelay(initialDelay + index * delay).SetEase(easing);

      ShowEffectAsync(index).Forget();
    }

    async UniTaskVoid ShowEffectAsync(int index)
    {
      // Fires effectDelay after the slot's scale tween starts. With the defaults, index 2 fires at
      // 1.0s. The wait is tied to the destroy token.
      await Tasks.DelaySec(initialDelay + index * delay + effectDelay, GetDestroyToken(), DOTween.defaultTimeScaleIndependent);
      ShowEffect();
    }

    void ShowEffect()
    {
      effect.SetActive(true);
      // Cleared before Play, so a burst still running from an earlier showing starts over instead
      // of carrying on.
      effect.Clear(true);
      effect.Play(true);
      MB.SoundsManager.PlaySoundEffect(MB.Sounds.SeasonRewardsPopupSlot);
    }

    void HideEffect() => effect.SetActive(false);

    void SetUpPreview(bool showPreview) => previewButton.SetActive(showPreview);

    void OnPreviewClicked() => onPreviewRequested(this);

    void ShowTooltip()
    {
      MB.TooltipsService.Get<BuildButtonTooltip>()?.Show(RectTransform, model, false, showRecipes: true, tooltipSettings.settings);
    }

    void HideTooltip()
    {
      MB.TooltipsService.Get<BuildButtonTooltip>()?.Hide(RectTransform);
    }

    void SetUpRewardAlert()
    {
      rewardAlert.SetActive(ReputationRewardsService.IsAnyOrderReward(model));
    }

    public BuildingModel GetModel() => model;

    private void Update()
    {
      button.interactable = ReputationRewardsService.CanPickOption(index);
    }

    private void OnDisable()
    {
      // Without this, a slot disabled under the pointer would leave its tooltip open, since no
      // pointer exit would arrive.
      HideTooltip();
    }

    void EditorSetUp()
    {
      this.EnsureComponent(tooltipTrigger, out tooltipTrigger, null, 0);
      this.EnsureComponent(tooltipSettings, out tooltipSettings, null, 0);
      this.EnsureComponent(previewButton, out previewButton, "Preview", 0);
      this.EnsureComponent(icon, out icon, "IconParent/Icon", 0);
      this.EnsureComponent(frame, out frame, "IconParent/Frame", 0);
      this.EnsureComponent(nameText, out nameText, "Name/Text", 0);
      this.EnsureComponent(descText, out descText, "Desc", 0);
      this.EnsureComponent(debugSetText, out debugSetText, "DebugSetText", 0);
      this.EnsureComponent(button, out button, "Button", 0);
      this.EnsureComponent(effect, out effect, "Particle", 0);
      EnsureComponent(rewardAlert, out rewardAlert, "Alert", 0);
    }
  }
}
