/*
 * Shows the reputation change per minute for each race, followed by one more text for the overall
 * change.
 */
using System.Collections.Generic;
using Rendania.Model;
using TMPro;
using UnityEngine;

namespace Rendania.View.HUD.Resolve {

public class RacesReputationsBar : GameMB {

    [SerializeField] List<TMP_Text> texts;

    /// <summary>
    /// Refreshes on every enable, deferred until the game is ready. The values are not updated
    /// while the bar stays enabled.
    /// </summary>
    void OnEnable() {
        CallWhenGameReady(SetUpIcons);
    }

    void SetUpIcons() {
        var count = 0;
        foreach (var race in RacesService.Races) {
            GetOrCreate(texts, count++).text = GetReputationPerMin(race);
        }

        // This extra text after the per-race entries holds the overall value, so one more slot
        // than the race count is used.
        GetOrCreate(texts, count++).text = GetReputationPerMin();
        HideRest(texts, count);
    }

    string GetReputationPerMin(RaceModel race) {
        // Scales the change by 60 and formats it to two decimals, so 0.05 becomes "3.00".
        return (ResolveService.GetDisplayableReputationChange(race.Name) * 60f).ToString("0.00");
    }

    string GetReputationPerMin() {
        return (ResolveService.GetDisplayableReputationChange() * 60f).ToString("0.00");
    }

    void EditorSetUp() {
        EnsureArray(texts, out texts, "Values");
    }

}

}
