/*
 * Lists the visible perks in a row of reusable slots. The row is capped at a count that shrinks on
 * narrow screens and at large UI sizes, unless the expand button is expanded. Setup waits for the
 * game to be ready, then reacts to perk changes, resolution and UI size changes, and prefs resets.
 * AdjustToSpace recomputes the cap and repositions the expand button, while UpdateSlots redraws
 * the slots using the current cap.
 */
using System.Collections.Generic;
using Rendania.Model.State;
using Rendania.View.UI;
using UniRx;
using UnityEngine;

namespace Rendania.View.HUD.Perks
{
  public class PerksHUD : GameMB
  {
    [SerializeField] private int baseSlotsAmount = 6;
    [SerializeField] private List<PerkSlot> slots;
    [SerializeField] private GridLayout layout;
    [SerializeField] private ExpandButton expandButton;

    [Header("Settings")]
    [SerializeField] private float baseExpandButtonOffset = 120;
    [SerializeField] private float perSlotExpandButtonOffset = 10;

    /// <summary>
    /// Slot cap while collapsed; it starts at baseSlotsAmount and is recomputed by AdjustToSpace.
    /// </summary>
    int reducedAmount;

    void Start()
    {
      reducedAmount = baseSlotsAmount;

      CallWhenGameReady(SetUp);
    }

    void SetUp()
    {
      // The button is set up first so that the first slot fill reads an expanded state.
      SetUpButton();
      OnPerksChanged();
      PepareForEvents();
      AdjustToSpace();
    }

    void PepareForEvents()
    {
      PerksService.OnPerksChanged
        .Subscribe(_ => OnPerksChanged())
        .AddTo(this);

      // Skips the current value because SetUp already calls AdjustToSpace once.
      MB.ClientPrefsService.Resolution
        .SkipLatestValueOnSubscribe()
        .Subscribe(_ => AdjustToSpace())
        .AddTo(this);

      MB.ClientPrefsService.UISize
        .SkipLatestValueOnSubscribe()
        .Subscribe(_ => AdjustToSpace())
        .AddTo(this);

      MB.ClientPrefsService.OnPrefsReset
        .Subscribe(_ => AdjustToSpace())
        .AddTo(this);
    }

    void OnPerksChanged()
    {
      UpdateSlots();
      UpdateButton();
    }

    void UpdateSlots()
    {
      // This local shadows the field; when expanded there is no cap.
      int reducedAmount = expandButton.IsExpanded.Value ? int.MaxValue : this.reducedAmount;

      int i = 0;
      foreach (var perk in PerksService.SortedPerks)
      {
        // Hidden perks take no slot and do not count towards the cap.
        if (perk.hidden) continue;

        if (i < reducedAmount)
          this.GetOrCreate(slots, i++).SetUp(perk);
      }

      this.HideRest(slots, i);
      layout.Rebuild(slots, i);
    }

    void SetUpButton()
    {
      expandButton.SetUp(reducedAmount);

      expandButton.IsExpanded
        .SkipLatestValueOnSubscribe()
        .Subscribe(_ => UpdateSlots())
        .AddTo(this);

      expandButton.IsExpanded.Value = true;
    }

    void UpdateButton()
    {
      expandButton.UpdateButton(SumSlots());
    }

    /// <summary>
    /// Counts every perk in state, hidden ones included.
    /// </summary>
    int SumSlots() => StateService.Effects.perks.Count;

    void AdjustToSpace()
    {
      reducedAmount = CalculatedAmount();
      layout.SetAmount(reducedAmount);
      UpdateSlots();

      expandButton.SetUp(reducedAmount);
      UpdateButton();

      // With the default offsets and a cap of 4, x becomes 120 + 4 * 10 = 160.
      expandButton.RectTransform.SetAnchoredX(baseExpandButtonOffset + reducedAmount * perSlotExpandButtonOffset);
    }

    /// <summary>
    /// A narrow screen with UISize 1.1 gives 6 - 1 - 1 = 4; a wide screen with UISize 0.9 gives 6 +
    /// 0 + 1 = 7.
    /// </summary>
    int CalculatedAmount() => baseSlotsAmount + GetNarrowScreenInfluence() + GetUISizeInfluence();
    int GetNarrowScreenInfluence() => IsNarrowScreen() ? -1 : 0;

    int GetUISizeInfluence()
    {
      if (ClientPrefsService.UISize.Value <= 0.95f) return 1;
      if (ClientPrefsService.UISize.Value >= 1.05f) return -1;
      return 0;
    }

    /// <summary>
    /// 1920x1080 gives about 1.78, so it is not narrow; 1280x1024 gives 1.25, so it is narrow.
    /// </summary>
    bool IsNarrowScreen() => (float)Screen.width / Screen.height < 1.6842105f;

    void EditorSetUp()
    {
      this.EnsureComponent(expandButton, out expandButton, "Button");
      this.EnsureComponent(layout, out layout, "Slots");
      this.EnsureArray(slots, out slots);
    }
  }
}
