/*
 * Builds a ring of pooled scaffolding pieces around the footprint on several vertical levels.
 * Construction progress then drives three windows in turn: scaffolding rises level by level, the
 * building lifts from its sunken position, and the scaffolding vanishes from the top down. Dust
 * plays while construction is active within dustRange. Every piece and the dust come from the pool
 * and go back to it in Dispose.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rendania.Buildings {
public class ScaffoldingConstructionAnimator : ConstructionAnimator {

    const float scaffoldingWidth = 0.5f;
    const int scaffoldingPerWidth = 1;
    /// <summary>
    /// Levels per world unit, so level i sits at height i/1.75.
    /// </summary>
    const float scaffoldingPerHeight = 1.75f;

    [SerializeField]
    Transform buildingParent;
    [SerializeField]
    Vector3 unconstructedPosition = new Vector3(0, -2f, 0f);
    [SerializeField]
    Vector3 constructedPosition;

    [SerializeField]
    int levels = 3;

    [SerializeField]
    ParticleSystem dustPrefab;

    [Header("Phases")]
    [SerializeField]
    Vector2 scaffoldingRising = new Vector2(0f, .3f);
    [SerializeField]
    Vector2 buildingRising = new Vector2(.3f, .8f);
    [SerializeField]
    Vector2 scaffoldingDropping = new Vector2(.8f, 1f);

    [Header("Scaffolding")]
    [SerializeField]
    GameObject scaffoldingPrefab;
    [SerializeField]
    Transform scaffoldingParent;

    [SerializeField]
    Vector2 dustRange = new Vector2(.01f, .8f);

    /// <summary>
    /// One list per level, each ordered along the perimeter. It is null until setup, which is what
    /// IsReady checks.
    /// </summary>
    List<ConstructionScaffolding>[] scaffoldings;

    List<GameObject> scafolldingInstances = new List<GameObject>();
    ParticleSystem dust;
    Vector2Int size;
    /// <summary>
    /// Starts below zero so the first update enters every phase whose start it has already reached.
    /// </summary>
    float lastProgress = -1f;

    public override bool IsReady => scaffoldings != null;

    public override void SetUpBuildingProcess(Vector2Int size) {
        this.size = size;
        buildingParent.localPosition = unconstructedPosition;
        SpawnScaffoldings(size);
        // Only the ground level is visible at setup; the higher levels appear during
        // scaffoldingRising.
        foreach (var item in scaffoldings[0]) {
            item.SetActive(true);
        }
    }

    public override void UpdateProgress(float buildingProgress, bool isActive) {
        // A phase runs while the new progress has reached its start and the previous progress had
        // not passed its end. Each phase therefore gets one final update after crossing its end,
        // which clamps it to its finished state, and then stops.
        if (buildingProgress >= scaffoldingRising.x && lastProgress < scaffoldingRising.y) {
            UpdateScaffoldingRising(buildingProgress);
        }
        // An inactive update always repositions the building, even outside its rising window.
        if (!isActive || (buildingProgress >= buildingRising.x && lastProgress < buildingRising.y)) {
            UpdateBuildingRising(buildingProgress);
        }
        if (buildingProgress >= scaffoldingDropping.x && lastProgress < scaffoldingDropping.y) {
            UpdateScaffoldingDropping(buildingProgress);
        }

        if (isActive && buildingProgress >= dustRange.x && buildingProgress < dustRange.y) {
            StartDust();
        }
        if (!isActive || buildingProgress >= dustRange.y) {
            StopDust();
        }

        lastProgress = buildingProgress;
    }

    void UpdateScaffoldingRising(float buildingProgress) {
        var progress = GetClampedProgress(scaffoldingRising, buildingProgress);
        // Counts the pieces above the ground level, assuming each level has as many pieces as
        // level 0. With 3 levels of 10 pieces, full is 20, and piece soFar=5 turns on once
        // progress exceeds 0.25.
        float full = scaffoldings[0].Count * (levels - 1);

        for (int level = 1, soFar = 0; level < levels; level++) {
            for (int scaffolding = 0; scaffolding < scaffoldings[level].Count; scaffolding++, soFar++) {
                scaffoldings[level][scaffolding].SetActive(progress > soFar / full);
            }
        }
    }

    void UpdateBuildingRising(float buildingProgress) {
        buildingParent.localPosition = Vector3.Lerp(
            unconstructedPosition,
            constructedPosition,
            GetClampedProgress(buildingRising, buildingProgress));
    }

    void UpdateScaffoldingDropping(float buildingProgress) {
        var progress = GetClampedProgress(scaffoldingDropping, buildingProgress);

        for (int i = 0; i < levels; i++) {
            // Higher levels vanish first. With 3 levels, level 2 hides once progress exceeds 0,
            // level 1 above 1/3 and level 0 above 2/3.
            var thereshold = 1f - (i + 1) / (float)levels;
            foreach (var item in scaffoldings[i]) {
                item.SetActive(progress <= thereshold);
            }
        }
    }

    float GetClampedProgress(Vector2 range, float perc)
        => Mathf.Clamp01((perc - range.x) / (range.y - range.x));

    protected void SpawnScaffoldings(Vector2Int size) {
        Debug.Log($"Spawn with size {size}");
        scaffoldings = new List<ConstructionScaffolding>[levels];
        for (int i = 0; i < levels; i++) {
            scaffoldings[i] = new List<ConstructionScaffolding>();
            SpawnLevel(i * (1f / scaffoldingPerHeight), scaffoldings[i], size);
        }
    }

    /// <summary>
    /// Walks the perimeter as one loop: along z at the near x side, across the far z edge, back
    /// down the far x side, then back along z=0. The list order follows the outline, so rising
    /// fills it in sequence. Pieces along x are turned 90 degrees.
    /// </summary>
    void SpawnLevel(float y, List<ConstructionScaffolding> list, Vector2Int size) {
        for (int z = 0; z < size.y; z++) {
            SpawnZScaffolding(new Vector3(scaffoldingWidth, y, z), scaffoldingPerWidth, false, list);
        }
        for (int x = 0; x < size.x - 1; x++) {
            SpawnXScaffolding(new Vector3(x + scaffoldingWidth, y, size.y - scaffoldingWidth), false, list);
        }
        for (int z = size.y - 1; z >= 0; z--) {
            SpawnZScaffolding(new Vector3(size.x, y, z), scaffoldingPerWidth, true, list);
        }
        for (int x = size.x - 2; x >= 0; x--) {
            SpawnXScaffolding(new Vector3(x + scaffoldingWidth, y, 0), true, list);
        }
    }

    void SpawnXScaffolding(Vector3 pos, bool revert, List<ConstructionScaffolding> list) {
        if (!revert) {
            for (int i = 0; i < scaffoldingPerWidth; i++) {
                var newPos = new Vector3(pos.x + i * (1f / scaffoldingPerWidth), pos.y, pos.z);
                SpawnScaffolding(newPos, true, list);
            }
        } else {
            // Reversed order keeps the pieces in loop direction on the return legs.
            for (int i = scaffoldingPerWidth - 1; i >= 0; i--) {
                var newPos = new Vector3(pos.x + i * (1f / scaffoldingPerWidth), pos.y, pos.z);
                SpawnScaffolding(newPos, true, list);
            }
        }
    }

    void SpawnZScaffolding(Vector3 pos, int times, bool revert, List<ConstructionScaffolding> list) {
        if (!revert) {
            for (int i = 0; i < times; i++) {
                var newPos = new Vector3(pos.x, pos.y, pos.z + i * (1f / times));
                SpawnScaffolding(newPos, false, list);
            }
        } else {
            for (int i = times - 1; i >= 0; i--) {
                var newPos = new Vector3(pos.x, pos.y, pos.z + i * (1f / times));
                SpawnScaffolding(newPos, false, list);
            }
        }
    }

    void StartDust() {
        if (dust != null) {
            RestartDust();
            return;
        }
        // Taken from the pool once and centred on the footprint; later starts reuse it.
        dust = PoolService.Get(dustPrefab, scaffoldingParent, true);
        dust.transform.localPosition = new Vector3(size.x / 2f, 0, size.y / 2f);
        RestartDust();
    }

    void RestartDust() {
        // Dust that is already playing is left alone, so repeated updates inside dustRange don't
        // restart the effect each frame.
        if (dust.isPlaying) { return; }
        dust.Clear();
        dust.Play();
    }

    void StopDust() {
        if (dust == null || !dust.isPlaying) { return; }
        dust.Stop();
    }

    void SpawnScaffolding(Vector3 localPosition, bool rotate, List<ConstructionScaffolding> list) {
        var item = PoolService.Get(scaffoldingPrefab, scaffoldingParent, true);
        item.transform.localPosition = localPosition;
        if (rotate) {
            item.transform.localRotation = Quaternion.Euler(new Vector3(0, 90, 0));
        }
        list.Add(item.GetComponent<ConstructionScaffolding>());
        scafolldingInstances.Add(item);
    }

    /// <summary>
    /// Returns every spawned piece and the dust to the pool and clears the references. Clearing the
    /// scaffoldings array makes IsReady false.
    /// </summary>
    public override void Dispose() {
        foreach (var item in scafolldingInstances) {
            PoolService.Return(scaffoldingPrefab, item);
        }
        if (dust != null) {
            PoolService.Return(dustPrefab, dust);
        }
        scaffoldings = null;
        scafolldingInstances = null;
        dust = null;
    }

    /// <summary>
    /// Binds the building and scaffolding containers from their child paths.
    /// </summary>
    public virtual void EditorSetUp() {
        this.EnsureComponent(buildingParent, out buildingParent, "ToRotate/BuildingContainer");
        this.EnsureComponent(scaffoldingParent, out scaffoldingParent, "ToRotate");
    }
}
}
