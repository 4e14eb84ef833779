/*
 * At Start, fills one icon per race in service order and passes the rest to HideRest. It does not
 * refresh afterwards.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rendania.View.HUD.Resolve {

public class RaceIconList : GameMB {

    [SerializeField] List<RaceIcon> icons;

    void Start() {
        var count = 0;

        foreach (var race in RacesService.Races) {
            GetOrCreate(icons, count++).SetUp(race);
        }

        HideRest(icons, count);
    }

    void EditorSetUp() {
        EnsureArray(icons, out icons);
    }

}

}
