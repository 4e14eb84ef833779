/*
 * Spawns one grass object for every grass field at game ready, each with a random offset, yaw and
 * uniform scale, and keeps them keyed by field. Grass is visible unless its field passes
 * GladesService.IsGlade or holds an object that blocks small objects. Events for blocking
 * buildings hide the grass in a footprint on placement, move finish or move cancel, and show it
 * again on removal or move start. Revealed glades reactivate their grass after a recheck. Grow
 * requests turn a field into grass and spawn its object.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Services.UI;
using Rendania.View;
using Rendania.View.Debugging;
using Rendania.View.HUD;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;
using Random = UnityEngine.Random;

namespace Rendania.Controller.MapObjects {

public class GrassController : GameMB {

    /// <summary>
    /// Each spawned instance draws once from each range. The position ranges are world-unit offsets
    /// added to the field's centre point.
    /// </summary>
    [Header("Randomization")]
    [SerializeField] float minScale = 0.9f;

    [SerializeField] float maxScale = 1.1f;
    [SerializeField] float minXPos  = -0.1f;
    [SerializeField] float maxXPos  = 0.1f;
    [SerializeField] float minZPos  = -0.1f;
    [SerializeField] float maxZPos  = 0.1f;

    /// <summary>
    /// OnGrassGrown skips fields that are already grass, which keeps one dictionary entry per field
    /// for SpawnGrass's Add.
    /// </summary>
    Dictionary<Vector2Int, GameObject> grass = new Dictionary<Vector2Int, GameObject>();

    protected void Start() {
        CallWhenGameReady(SetUp);
    }

    void SetUp() {
        RestoreGrass();
        PrepareForChanges();
    }

    void RestoreGrass() {
        foreach ( var field in MapService.Fields.objects.Cast<Field>() ) {
            if ( field.Type == FieldType.Grass ) {
                // Initial visibility is computed from the map as it stands when the game becomes
                // ready.
                SpawnGrass(field, ShouldBeActive(field.Pos));
            }
        }
    }

    bool ShouldBeActive(Vector2Int field) {
        // The glade check comes first, so grass on a glade field stays hidden even when the field
        // is empty.
        if ( GladesService.IsGlade(field) ) {
            return false;
        }
        return MapService.IsFieldEmpty(field) || !MapService.GetObjectOn(field).BlocksSmallObjects;
    }

    void OnGrassGrown(Vector2Int field) {
        if ( MapService.GetField(field).Type == FieldType.Grass ) {
            return;
        }
        // The field type is changed before spawning, so later calls to RestoreGrass and
        // OnGrassGrown treat this field as grass.
        MapService.GetField(field).AddGrass();
        SpawnGrass(MapService.GetField(field), ShouldBeActive(field));
    }

    void PrepareForChanges() {
        // Every building subscription is filtered to blocking buildings, so non-blocking ones
        // never toggle grass.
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

        GameBlackboardService.OnGrassGrowRequested
            .Subscribe(OnGrassGrown)
            .AddTo(this);

        GladesService.OnGladeRevealed
            .Subscribe(OnGladeRevealed)
            .AddTo(this);
    }

    void OnGladeRevealed(GladeState glade) {
        foreach ( var field in glade.fields ) {
            // Fields are rechecked with ShouldBeActive instead of being shown unconditionally, so
            // grass under blocking buildings stays hidden.
            if ( grass.ContainsKey(field) && ShouldBeActive(field) ) {
                grass[field].SetActive(true);
            }
        }
    }

    void BuildingMoveStarted(Building building) {
        // Move start shows the grass under the building's current footprint. Move finish then
        // hides only the footprint the building ends on.
        RestoreGrass(building.Field, building.Size);
    }

    void BuildingMoveCanceled(Building building) {
        // The footprint is taken from building.Field at cancel time and hidden again.
        HideGrass(building.Field, building.Size);
    }

    void BuildingMoveFinished(Building building) {
        HideGrass(building.Field, building.Size);
    }

    void BuildingPlaced(Building building) {
        HideGrass(building.Field, building.Size);
    }

    void BuildingRemoved(Building building) {
        RestoreGrass(building.Field, building.Size);
    }

    void HideGrass(Vector2Int isoPos, Vector2Int size) {
        // The footprint covers [Field, Field + Size) on each axis. For example, field (4,7) with
        // size (2,3) covers x 4 to 5 and y 7 to 9. Fields without grass are skipped.
        for ( int x = isoPos.x; x < isoPos.x + size.x; x++ ) {
            for ( int y = isoPos.y; y < isoPos.y + size.y; y++ ) {
                var pos = new Vector2Int(x, y);
                if ( grass.ContainsKey(pos) ) {
                    grass[pos].SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Every grass object in the footprint is shown without the glade or blocking check that
    /// ShouldBeActive applies.
    /// </summary>
    void RestoreGrass(Vector2Int isoPos, Vector2Int size) {
        for ( int x = isoPos.x; x < isoPos.x + size.x; x++ ) {
            for ( int y = isoPos.y; y < isoPos.y + size.y; y++ ) {
                var pos = new Vector2Int(x, y);
                if ( grass.ContainsKey(pos) ) {
                    grass[pos].SetActive(true);
                }
            }
        }
    }

    void SpawnGrass(Field field, bool isActive) {
        var toSpawn = GetNewGrass(field);
        toSpawn.transform.localScale = GetRandomScale();
        toSpawn.SetActive(isActive);
        grass.Add(field.Pos, toSpawn);
    }

    GameObject GetNewGrass(Field field) {
        return Instantiate(BiomeService.Graphics.grassPrefab, GetRandomPosition(field.Pos), GetRandomRotation(), transform);
    }

    Vector3 GetRandomPosition(Vector2Int field) {
        // Half a unit is added on x and z to ToWorld's result, then the random offset. For
        // example, if ToWorld gives (3,0,5), the default ranges place the grass within 3.4 to 3.6
        // on x and 5.4 to 5.6 on z.
        var center = field.ToWorld() + new Vector3(0.5f, 0f, 0.5f);
        var x = Random.Range(minXPos, maxXPos);
        var z = Random.Range(minZPos, maxZPos);
        return new Vector3(x, 0, z) + center;
    }

    Quaternion GetRandomRotation() {
        // The integer overload of Random.Range excludes its upper bound, so the yaw is a whole
        // number from 0 to 359 degrees.
        var y = Random.Range(0, 360);
        return Quaternion.Euler(0, y, 0);
    }

    Vector3 GetRandomScale() {
        // A single factor is used for all three axes, so the grass keeps its proportions.
        var scale = Random.Range(minScale, maxScale);
        return new Vector3(scale, scale, scale);
    }

    bool IsBlocking(Building building)     => building.BlocksSmallObjects;

}

}
