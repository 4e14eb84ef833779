/*
 * Shows one race row: its icon, resolve bar and counter, a master toggle over the race's needs,
 * one category slot per shown category, and the summed resolve impact. Need clicks from the child
 * slots come back to OnNeedClicked, which writes the permission and refreshes the master toggle
 * and totals. The master toggle writes every need that can be prohibited and rebuilds the
 * children. The totals are also refreshed on the slow update.
 */
using Rendania.Characters.UI;
using Rendania.Model;
using Rendania.View.HUD;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.Popups.Consumption
{
  public class RaceConsumptionSlot : GameMB
  {
    [SerializeField] Image icon;
    [SerializeField] RaceResolveBar resolveBar;
    [SerializeField] RaceResolveCounter resolveCounter;
    [SerializeField] MasterToggle masterToggle;
    [SerializeField] TMP_Text curretnImpactText;
    [SerializeField] TMP_Text maxImpactText;

    [SerializeField] List<NeedCategoryConsumptionSlot> slots;

    RaceModel race;
    /// <summary>
    /// Kept as passed by the popup; a lazy query there is enumerated again by each slot rebuild and
    /// each impact sum.
    /// </summary>
    IEnumerable<NeedCategoryModel> categories;

    void Start ()
    {
      SetUpSlowUpdate(SlowUpdate);
    }

    public void SetUp (
      RaceModel race,
      IEnumerable<NeedCategoryModel> categories
    )
    {
      this.race = race;
      this.categories = categories;

      SetUpSlots();
      SetUpMasterToggle();
      SetUpRacePreview();
      SetUpTexts();

      SetActive(true);
    }

    void SetUpSlots ()
    {
      int usedSlots = 0;

      foreach (var category in categories)
      {
        var slot = this.GetOrCreate(slots, usedSlots++);
        slot.SetUp(race, category, OnNeedClicked);
      }

      this.HideRest(slots, usedSlots);
    }

    void SetUpMasterToggle ()
    {
      MasterToggleState state = GetMasterToggleState();
      bool isActive = GameMB.EffectsService.IsConsumptionControlBlocked();
      masterToggle.SetUp(state, !isActive, OnMasterToggleClicked);
    }

    void OnNeedClicked (RaceModel race, NeedModel need, bool isOn)
    {
      GameMB.NeedsService.SetPermision(race, need, isOn);
      SetUpMasterToggle();
      SetUpTexts();
    }

    void OnMasterToggleClicked (bool isOn)
    {
      // This covers every prohibitable need in Settings.Needs, including those in categories this
      // row does not show.
      foreach (var need in MB.Settings.Needs)
        if (need.canBeProhibited)
          GameMB.NeedsService.SetPermision(race, need, isOn);
      SetUpSlots();
      SetUpMasterToggle();
      SetUpTexts();
    }

    MasterToggleState GetMasterToggleState ()
    {
      // All is tested before None, so it wins if the service reports both.
      if (GameMB.NeedsService.AreAllNeedsPermited(race))
        return MasterToggleState.All;
      if (GameMB.NeedsService.AreAllNeedsProhibited(race))
        return MasterToggleState.None;
      return MasterToggleState.Mixed;
    }

    void SetUpRacePreview ()
    {
      icon.sprite = race.roundIcon;
      resolveBar.SetUp(race);
      resolveCounter.SetUp(race);
    }

    void SetUpTexts ()
    {
      curretnImpactText.text = MB.RichTextService.GetColoredCounter(GetCurrentImpact());
      maxImpactText.text = MB.RichTextService.GetColoredCounter(GetMaxImpact());
    }

    /// <summary>
    /// Sums only needs that can be prohibited, belong to a shown category and are had by the race.
    /// For example, impacts of 3 and -1 give 2, and no such needs give 0.
    /// </summary>
    int GetCurrentImpact () => MB.Settings.Needs
      .Where(need => need.canBeProhibited && categories.Contains(need.category) && race.HasNeed(need))
      .Sum(need => GameMB.NeedsService.GetCurrentResolveImpact(race, need));

    /// <summary>
    /// Uses the same filter as the current impact, summed over the maximum impact instead.
    /// </summary>
    int GetMaxImpact () => MB.Settings.Needs
      .Where(need => need.canBeProhibited && categories.Contains(need.category) && race.HasNeed(need))
      .Sum(need => GameMB.NeedsService.GetMaxResolveImpact(race, need));

    void SlowUpdate ()
    {
      SetUpTexts();
    }

    void EditorSetUp ()
    {
      this.EnsureComponent(icon, out icon, "RacePreview/RaceIcon/Icon");
      this.EnsureComponent(resolveBar, out resolveBar, "RacePreview/ResolveBar");
      this.EnsureComponent(masterToggle, out masterToggle, "MasterToggle");
      this.EnsureComponent(curretnImpactText, out curretnImpactText, "CurrentImpact");
      this.EnsureComponent(maxImpactText, out maxImpactText, "MaxImpact");
      this.EnsureArray(slots, out slots);
    }
  }
}
