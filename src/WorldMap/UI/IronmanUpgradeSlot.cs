/*
 * One clickable upgrade entry in the ironman panel, showing the icon, name, frame colour, price
 * and a highlight. SetUp fills it from a CapitalUpgradeModel and either shows it at once or scales
 * it in with a delay staggered by index, followed by a particle effect and sound. Clicking marks
 * the slot picked and broadcasts the model on the world blackboard. Every slot listens to that
 * broadcast and drops its own highlight when another model is picked, so at most one slot stays
 * highlighted. Already unlocked upgrades appear greyscale, with no price and a disabled button.
 */
using Rendania.Buildings;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Rendania.Controller;
using Rendania.Model;
using Rendania.Model.Meta;
using Rendania.Model.State;
using Rendania.Services;
using Rendania.Services.World;
using Rendania.View;
using Rendania.View.HUD;
using Rendania.View.Popups;
using Rendania.WorldMap.UI;
using Cysharp.Threading.Tasks;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using Rendania.View.Windows;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI {

  public class IronmanUpgradeSlot : WorldMB {

    [SerializeField] Image icon = default;
    [SerializeField] Image iconFrame = default;
    [SerializeField] Image frame = default;
    [SerializeField] UIHighlight highlight = default;
    [SerializeField] Button button = default;
    [SerializeField] TMP_Text nameText = default;
    [SerializeField] ParticleSystem particle = default;
    [SerializeField] List<MetaCurrencySlot> priceSlots = default;

    [Header("Anim")]
    [SerializeField] float initialDelay = 0.3f;
    [SerializeField] float delay = 0.3f;
    [SerializeField] float effectDelay = 0.1f;
    [SerializeField] float showSpeed = 1f;
    [SerializeField] Ease easing = Ease.OutBack;

    public CapitalUpgradeModel Model => model;

    CapitalUpgradeModel model;
    /// <summary>
    /// True only between this slot's click and the next SetUp or a pick of another model.
    /// </summary>
    bool isPicked;

    void Start() {
      StartButtons();
      PrepareForEvents();
    }

    void PrepareForEvents() {
      WorldBlackboardService
        .OnIronmanUpgradeSlotPicked
        .Subscribe(OnSlotPicked)
        .AddTo(this);
    }

    void StartButtons() {
      button
        .OnClickAsObservable()
        .Subscribe(_ => OnClick())
        .AddTo(this);
    }

    /// <summary>
    /// SetUp also resets the highlight, so a slot reused for a new model never keeps an earlier
    /// pick.
    /// </summary>
    public void SetUp(CapitalUpgradeModel model, Color frameColor, int index, bool animate) {
      this.model = model;

      SetUpIcon();
      SetUpPrice();
      SetUpLabel();
      SetUpButton();
      SetUpFrame(frameColor);
      SetUpHighlight();
      Show(index, animate);
    }

    void SetUpButton() {
      button.interactable = !IsUnlocked();
    }

    void Show(int index, bool animate) {
      if (!animate) {
        Activate();
        return;
      }

      HideEffect();
      Animate(index);
    }

    void SetUpFrame(Color frameColor) {
      frame.color = frameColor;
    }

    void SetUpLabel() {
      nameText.SetText(model.ironmanLabel.displayName);
    }

    /// <summary>
    /// With the defaults (0.3 s initial, 0.3 s per index, speed 1) the slot at index 2 starts
    /// growing at 0.9 s and takes 1 s. Its effect fires at 1.0 s.
    /// </summary>
    void Animate(int index) {
      transform.localScale = Vector3.zero;
      transform
        .DOScale(1, 1 / showSpeed)
        .SetDelay(initialDelay + index * delay)
        .SetEase(easing);
      ShowEffectAsync(index).Forget();
    }

    async UniTaskVoid ShowEffectAsync(int index) {
      // The delay is cancelled by the destroy token, so a destroyed slot never plays the effect or
      // its sound.
      await Tasks.DelaySec(initialDelay + index * delay + effectDelay, GetDestroyToken(), DOTween.defaultTimeScaleIndependent);
      ShowEffect();
    }

    void ShowEffect() {
      particle.SetActive(true);
      particle.Clear();
      particle.Play();
      MB.SoundsManager.PlaySoundEffect(MB.Sounds.SeasonRewardsPopupSlot);
    }

    void HideEffect() {
      particle.SetActive(false);
    }

    void SetUpIcon() {
      icon.sprite = model.icon;
      // Unlocked upgrades share the greyscale material across the icon and both frames. A null
      // material restores the default look.
      icon.material = IsUnlocked() ? MB.Prefabs.UIGreyscaleMaterial : null;
      iconFrame.material = icon.material;
      frame.material = icon.material;
    }

    void SetUpPrice() {
      // Unlocked upgrades have nothing to buy, so every price slot goes to HideRest from index 0.
      if (IsUnlocked()) {
        this.HideRest(priceSlots, 0);
        return;
      }
      var metaLen = MB.Settings.metaCurrencies.Length;
      for (int i = 0; i < metaLen; i++) {
        var currency = model.ironmanPrice.FirstOrDefault(m => m.currency == MB.Settings.metaCurrencies[i]);
        if (currency == null) {
          this.GetOrCreate(priceSlots, i)
            .SetActive(false);
          continue;
        }
        this.GetOrCreate(priceSlots, i)
          .SetUp(currency.ToCurrency(), false);
      }
      var index = 0;
      foreach (var cost in model.ironmanPrice) {
        this.GetOrCreate(priceSlots, index++)
          .SetUp(cost.ToCurrency(), false);
      }

      this.HideRest(priceSlots, index);
    }

    void OnClick() {
      isPicked = true;
      highlight.Highlight();
      // The pick is broadcast before the preview request. This slot also receives the broadcast,
      // but OnSlotPicked ignores it because the model matches.
      WorldBlackboardService.OnIronmanUpgradeSlotPicked.OnNext(model);
      WorldBlackboardService.CapitalUpgradPreviewRequested.OnNext(CreatePreviewRequest());
    }

    CapitalUpgradePreviewRequest CreatePreviewRequest() {
      return new CapitalUpgradePreviewRequest(null, model);
    }

    bool IsUnlocked() => CapitalService.IsUnlocked(model);

    void SetUpHighlight() {
      isPicked = false;
      highlight.ForceUnhighlight();
    }

    /// <summary>
    /// The parameter hides the field, so this.model is the slot's own model. Slots that were not
    /// picked return early.
    /// </summary>
    void OnSlotPicked(CapitalUpgradeModel model) {
      if (this.model == model || !isPicked)
        return;
      isPicked = false;
      highlight.Unhighlight();
    }

    void EditorSetUp() {
      this.EnsureComponent(button, out button);
      this.EnsureComponent(frame, out frame, "BG/Frame");
      this.EnsureComponent(highlight, out highlight, "BG/Highlight");
      this.EnsureComponent(nameText, out nameText, "Name");
      this.EnsureComponent(icon, out icon, "IconParent/Icon");
      this.EnsureComponent(iconFrame, out iconFrame, "IconParent/Frame");
      this.EnsureComponent(particle, out particle, "Particle");
      this.EnsureArray(priceSlots, out priceSlots);
    }

  }

}
