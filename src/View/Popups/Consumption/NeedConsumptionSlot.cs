/*
 * Shows one need for one race: a permission toggle plus the current and maximum resolve impact.
 * The toggle is editable for needs the race has and for secondary needs, meaning needs in a
 * hunger-solving category that the race lacks. All other needs get a non-interactive toggle.
 * Impact texts appear only for needs the race has and refresh on the slow update. Player input
 * goes to the owner's callback first, and then the cell redraws from the needs service.
 */
using Rendania.Model;
using Rendania.View.HUD;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Popups.Consumption
{
  public class NeedConsumptionSlot : GameMB
  {
    [SerializeField] ToggleButton toggle;
    [SerializeField] SimpleTooltipTrigger toggleTrigger;
    [SerializeField] TMP_Text curretnImpactText;
    [SerializeField] TMP_Text maxImpactText;

    RaceModel race;
    NeedModel need;

    Action<RaceModel, NeedModel, bool> onPlayerInput;

    void Start ()
    {
      SetUpSlowUpdate(SlowUpdate);
    }

    public void SetUp (RaceModel race, NeedModel need, Action<RaceModel, NeedModel, bool> onPlayerInput)
    {
      this.race = race;
      this.need = need;
      this.onPlayerInput = onPlayerInput;

      UpdateView();
      SetUpToggleType(IsSecondary());

      SetActive(true);
    }

    void UpdateView ()
    {
      SetUpToggle();
      SetUpTexts();
    }

    void SetUpToggle ()
    {
      // isActive holds the blocked flag, so the toggle is interactable only while consumption
      // control is not blocked.
      bool isActive = GameMB.EffectsService.IsConsumptionControlBlocked();
      if (IsSecondary() || IsFeltNeed())
      {
        bool isOn = GameMB.NeedsService.IsPermited(race, need);
        toggle.SetUp(isOn, !isActive, OnToggleInput);
      }
      else
      {
        toggle.SetUpIntactive();
      }
    }

    void SetUpTexts ()
    {
      if (!IsFeltNeed())
      {
        SetTextsToNone();
        return;
      }

      curretnImpactText.text = Fromat(GameMB.NeedsService.GetCurrentResolveImpact(race, need));
      maxImpactText.text = Fromat(GameMB.NeedsService.GetMaxResolveImpact(race, need));
    }

    void SetTextsToNone ()
    {
      curretnImpactText.text = "-";
      maxImpactText.text = "-";
      curretnImpactText.color = Color.gray;
      maxImpactText.color = Color.gray;
    }

    String Fromat (int value) => MB.RichTextService.GetColoredCounter(value);

    bool IsFeltNeed () => race.HasNeed(need);

    void OnToggleInput (bool value)
    {
      onPlayerInput(race, need, value);
      UpdateView();
    }

    void SlowUpdate ()
    {
      SetUpTexts();
    }

    void SetUpToggleType (bool isSecondary)
    {
      // The tooltip trigger works only for secondary needs.
      toggleTrigger.enabled = isSecondary;
    }

    /// <summary>
    /// Example: a need in a hunger-solving category is not secondary for a race that has it, but it
    /// is secondary for a race without it.
    /// </summary>
    bool IsSecondary () => need.category.solveHunger && !IsFeltNeed();

    public RaceModel GetRace () => race;

    public NeedModel GetNeed () => need;

    void EditorSetUp ()
    {
      this.EnsureComponent(toggle, out toggle, "Toggle");
      this.EnsureComponent(toggleTrigger, out toggleTrigger, "Toggle");
      this.EnsureComponent(curretnImpactText, out curretnImpactText, "CurrentImpact");
      this.EnsureComponent(maxImpactText, out maxImpactText, "MaxImpact");
    }

  }
}
