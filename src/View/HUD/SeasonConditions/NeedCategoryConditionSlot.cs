/*
 * Shows one need-category condition as a label and one bar for each required count. Bar i shows
 * the share of villagers of the given races who fulfil at least i+1 needs of that category. The
 * numerator comes from scanning VillagersService.Villagers, and the denominator is the summed
 * per-race totals.
 */
using Rendania.Characters.Villagers;
using Rendania.Model;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace Rendania.View.HUD.SeasonConditions
{
  public class NeedCategoryConditionSlot : GameMB
  {
    [SerializeField] Color[] colors;
    [SerializeField] TMP_Text label;
    [SerializeField] List<NeedEffectSlotBar> bars;

    public void SetUp(RaceModel[] races, NeedCategoryCondition model)
    {
      SetUpLabel(model);
      SetUpBars(races, model);
      SetActive(true);
    }

    private void SetUpLabel(NeedCategoryCondition model)
    {
      label.SetText(model.category.displayName);
    }

    private void SetUpBars(RaceModel[] races, NeedCategoryCondition model)
    {
      // For amount 3, bars 0, 1 and 2 get thresholds 1, 2 and 3. Bars past model.amount are
      // hidden.
      for (int i = 0; i < model.amount; i++)
        this.GetOrCreate(bars, i).SetUp(GetProgressFor(races, model, i + 1), i, colors);
      this.HideRest(bars, model.amount);
    }

    private float GetProgressFor(RaceModel[] races, NeedCategoryCondition model, int amount)
    {
      // Share of all villagers of the given races. When those races have no villagers, the
      // progress is zero.
      int total = CountVillagersWithNeed(races);
      return total == 0 ? 0f : (float)CountVillagersWithFulfilled(races, model.category, amount) / total;
    }

    /// <summary>
    /// Example: among 10 villagers of the listed races, 4 fulfil two or more needs, so the bar for
    /// amount 2 gets 4 / 10 = 0.4.
    /// </summary>
    private int CountVillagersWithFulfilled(RaceModel[] races, NeedCategoryModel category, int amount)
    {
      return VillagersService.Villagers.Values
        .Count(v => races.Contains(v.raceModel)
          && v.needsBrain.CountFulfilledNeeds(category) >= amount);
    }

    private int CountVillagersWithNeed(RaceModel[] races)
    {
      // The total comes from per-race amounts, not from counting the Villagers collection the
      // numerator scans.
      return races.Sum(r => VillagersService.GetRaceAmount(r.Name));
    }

    private void EditorSetUp()
    {
      this.EnsureComponent(label, out label, "Label");
      this.EnsureArray(bars, out bars);
    }
  }
}
