/*
 * Lighter construction animation built from one pooled scaffolding object. The building rises from
 * its sunken position during buildingRising. The scaffolding then slides to its dropped position
 * and is switched off at the end. Dust plays while construction is active within dustRange.
 */
using UnityEngine;

namespace Rendania.Buildings {
public class SimpleConstructionAnimator : ConstructionAnimator {

    [SerializeField]
    Transform buildingParent;
    [SerializeField]
    Vector3 unconstructedPosition = new Vector3(0, -2f, 0f);
    [SerializeField]
    Vector3 constructedPosition;

    [SerializeField]
    ParticleSystem dustPrefab;

    [Header("Phases")]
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
    [SerializeField]
    Vector3 scaffoldingPositon = new Vector3(0, 0, 0);
    [SerializeField]
    Vector3 scaffoldingDroppedPositon = new Vector3(0, -1f, 0);

    GameObject scaffolding;
    ParticleSystem dust;
    Vector2Int size;
    /// <summary>
    /// Starts below zero so the first update enters every phase whose start it has already reached.
    /// </summary>
    float lastProgress = -1f;

    /// <summary>
    /// Ready once the scaffolding instance exists; Dispose clears it again.
    /// </summary>
    public override bool IsReady => scaffolding != null;

    public override void SetUpBuildingProcess(Vector2Int size) {
        this.size = size;
        buildingParent.localPosition = unconstructedPosition;
        SpawnScaffolding();
    }

    public override void UpdateProgress(float buildingProgress, bool isActive) {
        // Each phase updates once more after crossing its end, so it lands clamped at its final
        // state. Inactive updates always set the building height, so zero progress puts it back at
        // the sunken position.
        if (!isActive || (buildingProgress >= buildingRising.x && lastProgress < buildingRising.y)) {
            UpdateBuildingRising(buildingProgress);
        }
        if (buildingProgress >= scaffoldingDropping.x && lastProgress < scaffoldingDropping.y) {
            UpdateScaffoldingDropping(buildingProgress);
        }

        if (isActive && buildingProgress >= dustRange.x && buildingProgress < dustRange.y) {
            SpawnDust();
        }
        if (!isActive || buildingProgress >= dustRange.y) {
            StopDust();
        }

        lastProgress = buildingProgress;
    }

    void UpdateBuildingRising(float buildingProgress) {
        buildingParent.localPosition = Vector3.Lerp(
            unconstructedPosition,
            constructedPosition,
            GetClampedProgress(buildingRising, buildingProgress));
    }

    void UpdateScaffoldingDropping(float buildingProgress) {
        var progress = GetClampedProgress(scaffoldingDropping, buildingProgress);
        scaffolding.transform.localPosition = Vector3.Lerp(scaffoldingPositon, scaffoldingDroppedPositon, progress);
        // Fully dropped scaffolding is only disabled here; it goes back to the pool in Dispose.
        if (progress >= 1f) {
            scaffolding.SetActive(false);
        }
    }

    float GetClampedProgress(Vector2 range, float perc)
        => Mathf.Clamp01((perc - range.x) / (range.y - range.x));

    protected void SpawnScaffolding() {
        scaffolding = PoolService.Get(scaffoldingPrefab, scaffoldingParent, true);
        scaffolding.transform.localPosition = scaffoldingPositon;
    }

    void SpawnDust() {
        if (dust != null) {
            RestartDust();
            return;
        }
        dust = PoolService.Get(dustPrefab, scaffoldingParent, true);
        // Centred on the footprint, so a 4x2 building places the dust at (2,0,1).
        dust.transform.localPosition = new Vector3(size.x / 2f, 0, size.y / 2f);
        RestartDust();
    }

    void RestartDust() {
        // Dust that is already playing is left alone, so it is not restarted on every update.
        if (dust.isPlaying) { return; }
        dust.Clear();
        dust.Play();
    }

    void StopDust() {
        if (dust == null || !dust.isPlaying) { return; }
        dust.Stop();
    }

    /// <summary>
    /// Returns the pooled objects and clears the references, so IsReady becomes false and a later
    /// setup spawns fresh ones.
    /// </summary>
    public override void Dispose() {
        if (scaffolding != null) {
            PoolService.Return(scaffoldingPrefab, scaffolding);
        }
        if (dust != null) {
            PoolService.Return(dustPrefab, dust);
        }
        scaffolding = null;
        dust = null;
    }

    public virtual void EditorSetUp() {
        this.EnsureComponent(buildingParent, out buildingParent, "ToRotate/Content");
        this.EnsureComponent(scaffoldingParent, out scaffoldingParent, "ToRotate");
    }
}
}
