/*
 * Tooltip that lists a race's resolve effects grouped as "other", for either the positive or the
 * negative side. Show stores the race and side, writes the combined impact from ResolveService as
 * a formatted counter, and fills one slot for each matching effect, reusing or creating slots and
 * hiding the rest.
 */
using System.Collections.Generic;
using Rendania.Model;
using TMPro;
using UnityEngine;

namespace Rendania.Characters.UI
{
public class ResolveOtherEffectsTooltip : GameMB
{
    [SerializeField]
    TMP_Text headerText;
    [SerializeField]
    TMP_Text combinedCounter;
    [SerializeField]
    List<RaceResolveEffectTooltip> slots;

    private RaceModel race;
    private bool positiveCategory;
    
    public void Show(RaceModel race, bool positiveCategory)
    {
        this.race = race;
        this.positiveCategory = positiveCategory;
        
        SetUpCounter();
        SetUpSlots();
        SetActive(true);
    }
    
    public void Hide(RaceModel race)
    {
        // Ignores hide requests for a race other than the one shown, so that request cannot close
        // this tooltip.
        if (this.race != race)
            return;
        
        SetActive(false);
    }

    private void SetUpCounter()
    {
        var count = ResolveService.GetOthersImpact(race.Name, positiveCategory);
        var counter = MB.RichTextService.GetFormatedCounter(count, false);
        
        combinedCounter.text = counter;
    }

    private void SetUpSlots()
    {
        // i counts the filled slots, and HideRest hides the slots from index i onward; for
        // example, 3 matches with 5 slots hide slots 3 and 4.
        var i = 0;
        foreach (var pair in ResolveService.Effects[race.Name])
        {
            if (!ResolveService.ShouldDisplayAsOther(pair.Key, pair.Value, positiveCategory))
                continue;
            
            this.GetOrCreate(slots, i++).Show(pair.Key, race);
        }
        
        this.HideRest(slots, i);
    }
    
    /// <summary>
    /// Binds the counter, header and slot list, and starts the tooltip hidden.
    /// </summary>
    private void EditorSetUp()
    {
        this.EnsureComponent(combinedCounter, out combinedCounter, "Slots/Header/Combined/Counter");
        this.EnsureComponent(headerText, out headerText, "Slots/Header/Name");
        this.EnsureArray(slots, out slots);
        SetActive(false);
    }
}
}
