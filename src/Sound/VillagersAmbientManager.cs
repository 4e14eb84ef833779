/*
 * Once the game is ready, sets up the background villagers ambient and one race ambient manager
 * per race in RacesService. The race managers are fetched by index through GetOrCreate from the
 * serialized list.
 */
using System.Collections.Generic;
using Rendania.Model;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.Sound {
public class VillagersAmbientManager : GameMB {
    [SerializeField]
    private BackgroundVillagersAmbientManager villagers;
    [SerializeField]
    private List<RaceAmbientManager> races;


    private void Start() {
        CallWhenGameReady(PrepareManagers);
    }

    private void PrepareManagers() {
        villagers.SetUp();
        var i = 0;
        // The managers follow the order of RacesService.Races, so index i always belongs to the
        // i-th race.
        foreach (var race in RacesService.Races) {
            this.GetOrCreate(races, i++).SetUp(race);
        }
    }

    #region Editor

    private void EditorSetUp() {
        EnsureComponent(villagers, out villagers, "Villagers");
        EnsureArray(races, out races);
    }

    #endregion
}
}
