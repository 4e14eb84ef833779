/*
 * Lists, for one race and one need category, a slot for each need in that category that can be
 * prohibited, in Settings.Needs order, and hides any slots left over. The player input callback is
 * handed to each slot unchanged.
 */
using Rendania.Model;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rendania.View.Popups.Consumption
{
  public class NeedCategoryConsumptionSlot : GameMB
  {
    [SerializeField] List<NeedConsumptionSlot> slots;

    public void SetUp (RaceModel race, NeedCategoryModel category, Action<RaceModel, NeedModel, bool> onPlayerInput)
    {
      SetUpSlots(race, category, onPlayerInput);
      SetActive(true);
    }

    void SetUpSlots (
      RaceModel race,
      NeedCategoryModel category,
      Action<RaceModel, NeedModel, bool> onPlayerInput
    )
    {
      int usedSlots = 0;

      foreach (var need in MB.Settings.Needs)
      {
        if (need.canBeProhibited && need.category == category)
        {
          var slot = this.GetOrCreate(slots, usedSlots++);
          slot.SetUp(race, need, onPlayerInput);
        }
      }

      this.HideRest(slots, usedSlots);
    }

    void EditorSetUp ()
    {
      this.EnsureArray(slots, out slots);
    }
  }
}
