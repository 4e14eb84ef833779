/*
 * Shows a need category header and, below it, one global slot for each need in that category that
 * can be prohibited, hiding any slots left over. The callback passed in is called after a global
 * toggle changes permissions, which lets the popup rebuild its race rows.
 */
using Rendania.Model;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Rendania.View.Popups.Consumption
{
  public class NeedCategorySlot : GameMB
  {
    [SerializeField] TMP_Text header;
    [SerializeField] List<NeedGlobalConsumptionSlot> slots;

    public void SetUp (NeedCategoryModel category, Action onMasterToggleInput)
    {
      SetUpHeader(category);
      SetUpSlots(category, onMasterToggleInput);
      SetActive(true);
    }

    void SetUpHeader (NeedCategoryModel category)
    {
      header.SetText(category.displayName);
    }

    void SetUpSlots (
      NeedCategoryModel category,
      Action onMasterToggleInput
    )
    {
      int usedSlots = 0;

      foreach (var need in MB.Settings.Needs)
      {
        if (need.canBeProhibited && need.category == category)
        {
          var slot = this.GetOrCreate(slots, usedSlots++);
          slot.SetUp(need, onMasterToggleInput);
        }
      }

      this.HideRest(slots, usedSlots);
    }

    void EditorSetUp ()
    {
      this.EnsureComponent(header, out header, "Header");
      this.EnsureArray(slots, out slots);
    }

  }
}
