/*
 * Toggles the ore objects held by OreService using the same rule as grass: an ore is hidden on
 * glade fields and under objects that block small objects. Events for blocking buildings hide or
 * show the ore in a footprint. Move start records the old footprint so that move finish can
 * restore it before hiding the new one. Revealed glades reactivate ore after a recheck. Spawn
 * requests for free fields create a state, register it in the world state and instantiate the
 * model's prefab.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings;
using Rendania.Model.State;
using Rendania.MapObjects;
using UniRx;
using UnityEngine;
using Rendania.Model.Effects;

namespace Rendania.Controller.MapObjects {

public class OreController : GameMB {

    /// <summary>
    /// The footprint of the building whose move last started, written on move start and read on
    /// move finish. It holds one footprint at a time.
    /// </summary>
    Vector2Int                 lastMovedBuildingPos;
    Vector2Int                 lastMovedBuildingSize;

    Dictionary<Vector2Int, Ore> Ore                      => OreService.Ore;

    protected void Start() {
        CallWhenGameReady(SetUp);
    }

    void SetUp() {
        RestoreOre();
        PrepareForChanges();
    }

    void RestoreOre() {
        foreach ( var pair in Ore ) {
            // Every ore is set from the current map, both showing and hiding as needed.
            pair.Value.SetActive(ShouldBeActive(pair.Key));
        }
    }

    bool ShouldBeActive(Vector2Int field) {
        if ( GladesService.IsGlade(field) ) {
            return false;
        }
        return MapService.IsFieldEmpty(field) || !MapService.GetObjectOn(field).BlocksSmallObjects;
    }

    void PrepareForChanges() {
        GameBlackboardService.BuildingPlaced
           .Where(IsBlocking)
           .Subscribe(BuildingPlaced)
           .AddTo(this);
        GameBlackboardService.FinishedBuildingRemoved
           .Where(IsBlocking)
           .Subscribe(BuildingRemoved)
           .AddTo(this);
        GameBlackboardService.UnfinishedBuildingRemoved
           .Where(IsBlocking)
           .Subscribe(BuildingRemoved)
           .AddTo(this);

        GameBlackboardService.BuildingMoveStarted
           .Where(IsBlocking)
           .Subscribe(BuildingMoveStarted)
           .AddTo(this);
        GameBlackboardService.BuildingMoveFinished
           .Where(IsBlocking)
           .Subscribe(BuildingMoveFinished)
           .AddTo(this);
        GameBlackboardService.BuildingMoveCanceled
           .Where(IsBlocking)
           .Subscribe(BuildingMoveCanceled)
           .AddTo(this);

        GameBlackboardService.OnOreSpawnRequested
           .Subscribe(OnOreSpawnRequested)
           .AddTo(this);

        GladesService.OnGladeRevealed
            .Subscribe(OnGladeRevealed)
            .AddTo(this);
    }

    void OnGladeRevealed(GladeState glade) {
        foreach ( var field in glade.fields ) {
            // Each field is rechecked with ShouldBeActive, so ore under blocking buildings stays
            // hidden after the reveal.
            if ( Ore.ContainsKey(field) && ShouldBeActive(field) ) {
                Ore[field].SetActive(true);
            }
        }
    }

    void BuildingMoveStarted(Building building) {
        lastMovedBuildingPos  = building.Field;
        lastMovedBuildingSize = building.Size;
        // The old footprint is stored before restoring, because the Building passed on move finish
        // carries only its new position.
        RestoreOre(lastMovedBuildingPos, lastMovedBuildingSize);
    }

    void BuildingMoveFinished(Building building) {
        // Restoring runs before hiding, so fields shared by the old and new footprints end hidden.
        // For example, moving a 2x2 building from (2,2) to (3,2) restores and then hides (3,2) and
        // (3,3).
        RestoreOre(lastMovedBuildingPos, lastMovedBuildingSize);
        HideOre(building.Field, building.Size);
    }

    void BuildingMoveCanceled(Building building) {
        // Only hiding is needed here, at the footprint the building has when the cancel arrives.
        HideOre(building.Field, building.Size);
    }

    void BuildingPlaced(Building building) {
        HideOre(building.Field, building.Size);
    }

    void BuildingRemoved(Building building) {
        RestoreOre(building.Field, building.Size);
    }

    /// <summary>
    /// The footprint covers [Field, Field + Size) on each axis, and fields without ore are skipped.
    /// </summary>
    void HideOre(Vector2Int isoPos, Vector2Int size) {
        for ( int x = isoPos.x; x < isoPos.x + size.x; x++ ) {
            for ( int y = isoPos.y; y < isoPos.y + size.y; y++ ) {
                var pos = new Vector2Int(x, y);
                if ( Ore.ContainsKey(pos) ) {
                    Ore[pos].SetActive(false);
                }
            }
        }
    }

    void RestoreOre(Vector2Int isoPos, Vector2Int size) {
        for ( int x = isoPos.x; x < isoPos.x + size.x; x++ ) {
            for ( int y = isoPos.y; y < isoPos.y + size.y; y++ ) {
                var pos = new Vector2Int(x, y);
                if ( Ore.ContainsKey(pos) ) {
                    Ore[pos].SetActive(true);
                }
            }
        }
    }

    bool IsBlocking(Building building) => building.BlocksSmallObjects;

    void OnOreSpawnRequested(OreSpawnRequest request) {
        // A request for a field that already has ore is dropped.
        if ( Ore.ContainsKey(request.field) ) {
            return;
        }

        var state = CraeteNewOreState(request);
        // The state is registered under its position before the ore object is instantiated and set
        // up with it.
        StateService.World.ore.Add(state.position, state);
        var ore = Instantiate(Settings.GetOre(state.model).prefab);
        ore.SetUp(state);
        // Visibility comes from the spawned ore's own field, using the same rule as at restore.
        ore.SetActive(ShouldBeActive(ore.Field));
    }

    OreState CraeteNewOreState(OreSpawnRequest request) {
        return new OreState(request.field, request.ore);
    }

}

}
