/*
 * Opens a popup of newcomer groups when the blackboard asks for one. Each group goes into a slot,
 * with a poll panel beside them. Picking a group forwards it to NewcomersService and closes the
 * popup.
 */
using DG.Tweening;
using Rendania.Model;
using Rendania.Model.Sound;
using Rendania.Model.State;
using Rendania.View.Popups;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Rendania.Services;

namespace Rendania.View.HUD
{
  public class NewcomersPopup : Popup
  {

    [Header("SETTINGS")]
    [SerializeField] float defaultDialogueRight = 175;
    /// <summary>
    /// The dialogue's right offset when the poll panel is visible, leaving room for it. Otherwise
    /// defaultDialogueRight is used.
    /// </summary>
    [SerializeField] float withPollDialogueRight = 350;

    [SerializeField] UnityEngine.UI.Button hideButton;
    [SerializeField] RectTransform dialogueRect;
    [SerializeField] NewcomersPollPanel pollPanel;
    [SerializeField] NewcomersGroupSlot[] slots;

    protected override void Start()
    {
      base.Start();

      StartButtons();
      PrepareForEvents();
    }

    void StartButtons()
    {
      hideButton.AddCallback(Hide);
    }

    void PrepareForEvents()
    {
      GameBlackboardService.OnNewcomersPopupRequested
        .Subscribe(Show)
        .AddTo(this);
    }

    public void Show(List<NewcomersGroup> groups)
    {
      SetUpSlots(groups);
      SetUpPollPanel();
      AnimateShow();
    }

    /// <summary>
    /// Driven by the slot count, so the list must hold at least slots.Length groups. Each slot's
    /// position becomes the option index it checks with NewcomersService.
    /// </summary>
    void SetUpSlots(List<NewcomersGroup> groups)
    {
      for (int i = 0; i < slots.Length; i++)
      {
        slots[i].SetUp(groups[i], i, OnGroupPicked);
      }
    }

    void SetUpPollPanel()
    {
      pollPanel.SetUp();
      // Must run after pollPanel.SetUp, because that call decides whether the panel is active.
      dialogueRect.SetRight(pollPanel.ActiveSelf ? withPollDialogueRight : defaultDialogueRight);
    }

    void OnGroupPicked(NewcomersGroup group)
    {
      NewcomersService.PickGroup(group);
      Hide();
    }

    protected override GameObject GetMainParent() => content.gameObject;
    protected override SoundModel GetShowSound() => MB.Sounds.NewcomersPopupShow;

    protected override void EditorSetUp()
    {
      base.EditorSetUp();
      this.EnsureComponent(pollPanel, out pollPanel, "Content/PollPanel", 0);
      this.EnsureComponent(hideButton, out hideButton, "Content/HideButton", 0);
      this.EnsureComponent(dialogueRect, out dialogueRect, "Content/Dialogue", 0);
      this.EnsureArray(slots, out slots, null, 0);
    }
  }
}
