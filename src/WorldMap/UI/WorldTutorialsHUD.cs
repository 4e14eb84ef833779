/*
 * Shows a toggleable panel of the four world tutorials in tutorialsConfig, with its open state
 * kept in the meta gameplay state. Once the map is ready it sets everything up, except in ironman
 * mode, where no subscriptions or slots are created. The button flips the state, animates the
 * panel, swaps the icon and announces the change on the world blackboard. The field preview hides
 * the panel for a while, and tutorial phases set the state at the world intro and the WorldCTA
 * phase.
 */
using QFSW.QC.Actions;
using UniRx;
using Rendania.Model.Configs;
using Rendania.Services;
using Rendania.Tutorial.Model;
using Rendania.View;
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI
{
  public class WorldTutorialsHUD : WorldMB
  {
    [SerializeField] private AnimatedPanel panel;
    [SerializeField] private Button button;
    [SerializeField] private Image buttonIcon;
    [SerializeField] private List<WorldTutorialsHUDSlot> slots;

    [Header("Manual Refs")]
    [SerializeField] private Sprite buttonShownSprite;
    [SerializeField] private Sprite buttonHiddenSprite;

    /// <summary>
    /// Reads and writes meta state directly, so every assignment here changes the stored gameplay
    /// flag.
    /// </summary>
    public bool IsShown { get => MB.MetaStateService.Gameplay.worldTutorialsHUDShown; set => MB.MetaStateService.Gameplay.worldTutorialsHUDShown = value; }

    private void Start()
    {
      StartButton();
      CallWhenMapReady(SetUp);
    }

    private void StartButton() => button.AddCallback(OnClick);

    private void PrepareForEvents()
    {
      MB.TutorialService.Phase
        .Where(phase => phase == TutorialPhase.WorldIntro)
        .Subscribe(_ => IsShown = false)
        .AddTo(this);

      MB.TutorialService.Phase
        .Where(phase => phase == TutorialPhase.WorldCTA)
        .Subscribe(OnWorldTutorialEnding)
        .AddTo(this);

      WorldBlackboardService.OnFieldPreviewShown
        .Subscribe(panel.Hide)
        .AddTo(this);

      // Reopens after the preview only if the panel was shown before. The hide on preview leaves
      // IsShown unchanged.
      WorldBlackboardService.OnFieldPreviewClosed
        .Where(_ => IsShown)
        .Subscribe(panel.Show)
        .AddTo(this);

      // Rebuilds the slots when a capital upgrade unlocks, so their buttons re-evaluate the
      // required meta rewards.
      WorldBlackboardService.CapitalUpgradeUnlocked
        .Subscribe(SetUpSlots)
        .AddTo(this);
    }

    private void SetUp()
    {
      if (MB.IronmanService.IsIronmanMode)
        return;

      PrepareForEvents();
      SetUpAnimation();
      SetUpSlots();

      // Announces the restored open state so listeners such as the tooltip anchor start in the
      // matching position; nothing is sent when it starts closed.
      if (IsShown)
        WorldBlackboardService.OnTutorialsHUDShown.OnNext();
    }

    private void SetUpAnimation()
    {
      panel.ForceShow(IsShown);
      AdjustIcon();
    }

    private void SetUpSlots()
    {
      int index = 0;

      // Index runs from 0 to 3 for the four configs and ends at 4, so HideRest hides any extra
      // slots from index 4.
      SetUpSlot(this.GetOrCreate(slots, index++), MB.Settings.tutorialsConfig.tut1Config);
      SetUpSlot(this.GetOrCreate(slots, index++), MB.Settings.tutorialsConfig.tut2Config);
      SetUpSlot(this.GetOrCreate(slots, index++), MB.Settings.tutorialsConfig.tut3Config);
      SetUpSlot(this.GetOrCreate(slots, index++), MB.Settings.tutorialsConfig.tut4Config);

      this.HideRest(slots, index);
    }

    private void SetUpSlot(WorldTutorialsHUDSlot slot, TutorialGameConfig config)
    {
      slot.SetUp(config);
    }

    private void OnClick()
    {
      IsShown = !IsShown;

      if (IsShown)
        AnimateShow();
      else
        AnimateHide();
    }

    private void AnimateShow()
    {
      panel.Show();
      AdjustIcon();

      WorldBlackboardService.OnTutorialsHUDShown.OnNext();
    }

    private void AnimateHide()
    {
      panel.Hide();
      AdjustIcon();

      WorldBlackboardService.OnTutorialsHUDHidden.OnNext();
    }

    private void AdjustIcon() => buttonIcon.sprite = IsShown ? buttonShownSprite : buttonHiddenSprite;

    private void OnWorldTutorialEnding()
    {
      IsShown = true;
      AdjustIcon();
    }

    private void EditorSetUp()
    {
      this.EnsureComponent(panel, out panel);
      this.EnsureComponent(button, out button, "Content/Button");
      this.EnsureComponent(buttonIcon, out buttonIcon, "Content/Button");

      this.EnsureArray(slots, out slots);
    }
  }
}
