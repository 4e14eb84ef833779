/*
 * Shows one chat game actor: an icon and frame color from its active effect, a tooltip naming the
 * effect and the user, and a cooldown bar updated every frame. Once the game is ready, it listens
 * for effect applied and removed events for this exact actor state. On each event it refreshes the
 * visuals, then one frame later plays the faction's sound and flashes an alert icon that fades
 * out. Hovering the slot hides that alert.
 */
using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Rendania.View.UI;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.View.HUD.Twitch
{
  public class TwitchActorSlot : GameMB, ISlot
  {
    [SerializeField] private Image icon;
    [SerializeField] private Image frame;
    [SerializeField] private Image alertIcon;
    [SerializeField] private Image cooldownBar;
    [SerializeField] private TooltipTrigger tooltipTrigger;
    [SerializeField] private TooltipSettingsOverride tooltipSettings;

    [Header("ANIM SETTINGS")]
    [SerializeField] private float alertFadeDuration = 1f;
    [SerializeField] private float alertFadeDelay = 5f;

    [Header("MANUAL REFS")]
    [SerializeField] private Sprite noEffectIcon;

    Model.Twitch.ChatGameActorState state;

    /// <summary>
    /// Set by the event handlers, read after a one-frame yield to pick the sound, then cleared.
    /// </summary>
    bool showingEffectRemoved;
    bool showingEffectApplied;

    void Start() => CallWhenGameReady(OnGameReady);

    void OnGameReady()
    {
      StartTooltipTrigger();
      PrepareForEvents();
    }

    void StartTooltipTrigger()
    {
      tooltipTrigger.OnPointerEnter
        .Subscribe(OnPointerEnter)
        .AddTo(this);

      tooltipTrigger.OnPointerExit
        .Subscribe(OnPointerExit)
        .AddTo(this);
    }

    void PrepareForEvents()
    {
      // Events are filtered by reference equality with the state given to SetUp.
      TwitchChatGameService.OnEffectApplied
        .Where(IsSameActor)
        .Subscribe(OnEffectApplied)
        .AddTo(this);

      TwitchChatGameService.OnEffectRemoved
        .Where(IsSameActor)
        .Subscribe(OnEffectRemoved)
        .AddTo(this);
    }

    public void SetUp(Model.Twitch.ChatGameActorState state)
    {
      this.state = state;

      UpdateEffect();
      // A reused slot starts without its previous actor's alert.
      HideAlert();
      SetActive(true);
    }

    void HideAlert() => alertIcon.SetActive(false);

    void UpdateEffect()
    {
      icon.sprite = GetIcon();
      frame.color = GetFrameColor();
    }

    void OnPointerEnter(PointerEventData eventData)
    {
      TooltipsService.Get<ModelTooltip>()?.Show(
        RectTransform,
        GetTooltipHeader(),
        GetTooltipLabel(),
        GetTooltipDesc(),
        GetIcon(),
        tooltipSettings.settings
      );

      // Viewing the tooltip counts as seeing the change, so the alert goes away.
      HideAlert();
    }

    Sprite GetIcon()
    {
      if (!HasAnyEffect())
        return noEffectIcon;

      return state.activeEffect.GetIcon();
    }

    Color GetFrameColor()
    {
      if (!HasAnyEffect())
        return Color.grey;

      return state.activeEffect.GetColor();
    }

    string GetTooltipHeader()
    {
      if (!HasAnyEffect())
        return GetText("GameUI_TwitchHUD_Tooltip_NoEffect_Header");

      return state.activeEffect.DisplayName;
    }

    string GetTooltipLabel()
    {
      if (!HasActor())
        return GetText("GameUI_TwitchHUD_Tooltip_NoPlayer_Label");

      return state.user;
    }

    string GetTooltipDesc()
    {
      if (!HasAnyEffect())
        return GetText("GameUI_TwitchHUD_Tooltip_NoEffect_Desc");

      return state.activeEffect.Description;
    }

    void OnPointerExit(PointerEventData eventData) =>
      TooltipsService.Get<ModelTooltip>()?.Hide(RectTransform);

    bool HasAnyEffect() => state.activeEffect != null;
    bool HasActor() => state.user.IsNotNone();

    void OnEffectApplied()
    {
      UpdateEffect();
      showingEffectApplied = true;
      AnimateEffect().Forget();
    }

    void OnEffectRemoved()
    {
      UpdateEffect();
      showingEffectRemoved = true;
      AnimateEffect().Forget();
    }

    async UniTaskVoid AnimateEffect()
    {
      // The flags are checked before the yield; after it, PlayEffectSound reads them, so the sound
      // must play before they are cleared.
      if (!showingEffectApplied && !showingEffectRemoved) return;

      // Waits one frame; the wait is cancelled if the slot is destroyed.
      await Tasks.Yield(GetDestroyToken());

      PlayEffectSound();

      showingEffectApplied = false;
      showingEffectRemoved = false;

      alertIcon.SetActive(true);
      alertIcon.SetAlpha(1f);
      // The alert shows fully, waits alertFadeDelay, then fades over alertFadeDuration; the
      // defaults hold it for 5 seconds and fade it in 1.
      alertIcon.DOFade(0f, alertFadeDuration)
        .SetDelay(alertFadeDelay);
    }

    void PlayEffectSound()
    {
      // The applied sound wins when both flags are set; otherwise the removed sound plays.
      if (showingEffectApplied)
      {
        SoundsManager.PlaySoundEffect(state.faction.effectAppliedSound?.GetNext());
        return;
      }

      SoundsManager.PlaySoundEffect(state.faction.effectRemovedSound?.GetNext());
    }

    bool IsSameActor(Model.Twitch.ChatGameActorState state) => this.state == state;

    void Update()
    {
      // There is no state until SetUp runs, so there is nothing to draw.
      if (state == null) return;

      cooldownBar.fillAmount = GetCooldownProgress();
    }

    float GetCooldownProgress()
    {
      // Without a user, the bar tracks the spot cooldown as a share of the death cooldown setting.
      if (state.user.IsNone())
        return (state.spotCooldownUntil - GameTime) / TwitchPrefsService.ChatActorCooldownOnDeath.Value;

      // With a user, the bar shows the action cooldown still left. A setting of 10 gives 10000;
      // lastAction 1000 and time 6000 give (1000 + 10000 - 6000) / 10000 = 0.5. The value reaches
      // 0 when the cooldown ends and goes negative after that.
      return (float)(state.lastAction + GetActionCooldownMs() - TimeService.Time) / GetActionCooldownMs();
    }

    long GetActionCooldownMs() => TwitchPrefsService.ChatActionCooldown.Value * 1000;

    void EditorSetUp()
    {
      this.EnsureComponent(tooltipTrigger, out tooltipTrigger);
      this.EnsureComponent(tooltipSettings, out tooltipSettings);
      this.EnsureComponent(alertIcon, out alertIcon, "Alert");
      this.EnsureComponent(frame, out frame, "Frame");
      this.EnsureComponent(cooldownBar, out cooldownBar, "Blend");
      this.EnsureComponent(icon, out icon, "Icon");
    }
  }
}
