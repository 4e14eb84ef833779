/*
 * Scene object for one hex field on the world map, driven by a WorldFieldState. SetUp stores the
 * state, positions the object, resolves the biome, refreshes the view and takes a pooled mesh. The
 * biome must be resolved before the view and mesh steps, because both read it. Making a field a
 * city records it through WorldMapService and marks it, and some neighbours, as taken; the taken
 * flag then turns off the highlight and reward flags passed to the view. Meshes come from a pool
 * and go back through Dispose or a rebuild.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.WorldMap {
public class WorldField : WorldMB {
    [SerializeField] Transform meshParent;
    [SerializeField] WorldFieldView view;
    GameObject mesh, meshPrefab;

    /// <summary>
    /// Cube hex position read from the state, so it is valid only after SetUp.
    /// </summary>
    public Vector3Int CubicPos => State.field;
    public BiomeModel Biome { get; set; }
    public WorldFieldState State { get; private set; }
    /// <summary>
    /// Set from outside. SetCompletedState iterates it, so it must be assigned before SetAsCity.
    /// </summary>
    public List<WorldField> AdjacentFields { get; set; }

    public void SetUp(WorldFieldState state) {
        State = state;
        SetUpPosition();
        // The biome is resolved before the view and mesh steps, which both use it.
        SetUpBiome();
        SetUpView();
        SetUpMesh();
        SetActive(true);
    }

    void SetUpBiome() {
        Biome = MB.Settings.GetBiome(State.biome);
    }

    void SetUpPosition() {
        transform.position = CubicPos.CubicToWorld();
    }

    public void SetUpView() {
        ResetView();
        SetUpName();
        SetUpModifier();
        SetUpBiomeView();
    }

    public void SetUpMesh() {
        // Any current mesh is returned to the pool before a new one is taken, so rebuilding does
        // not leave pooled instances checked out.
        if (HasMesh())
            ReleaseMesh();

        // The mesh variant is drawn with the world map's RNG from the biome's field prefabs.
        meshPrefab = Biome.fields.RandomElement(WorldMapService.MapRNG);
        mesh = WorldPoolService.Get(meshPrefab, meshParent);
        mesh.transform.ResetTransform();
        var meshRenderer = mesh.GetComponentInChildren<MeshRenderer>(true);
        Assert.IsNotNull(meshRenderer, $"No mesh in {mesh}");
        meshRenderer.sharedMaterial = Biome.material;
        // The capital field's mesh is hidden.
        Show(!IsCapitalField());
    }

    public void Show(bool isMeshOn) => Show(isMeshOn, 1);

    public void Show(bool isMeshOn, float scale) {
        mesh.SetActive(isMeshOn);
        // Scale only stretches the vertical axis, and Show(bool) resets it to 1.
        mesh.transform.localScale = new Vector3(1, scale, 1);
    }

    bool HasMesh() => mesh != null;

    void ReleaseMesh() {
        WorldPoolService.Return(meshPrefab, mesh);
        mesh = null;
        meshPrefab = null;
    }

    public void SetUpModifier() {
        // Reward currency is shown only when the field has a modifier, is revealed (checked with a
        // radius of 1) and is not taken.
        if (!MB.WorldStateService.HasModifier(CubicPos)
            || !WorldMapService.IsRevealed(CubicPos, 1)
            || State.taken)
            return;

        SetUpModifiersCurrency();
    }

    void SetUpModifiersCurrency() {
        view.ShowExtraCurrency(
            MB.Settings.GetModifier(MB.WorldStateService.GetRevealedModifier(CubicPos).model).rewards,
            !State.taken);
    }

    public void ShowBorderInDirection(Vector3Int direction) => view.ShowBorderInDirection(direction, GetBorderColor());

    Color GetBorderColor() {
        if (IsCapitalField())
            return MB.Settings.worldConfig.capitalBoundaryColor;

        return MB.Settings.worldConfig.playerBoundaryColor;
    }

    public void ResetBorders() => view.ResetBorders();

    void SetUpBiomeView() {
        view.ShowBiome(Biome.biomeVFX);
    }

    void SetUpName() {
        // Only cities other than the capital show a name.
        if (!IsCity() || IsCapitalField()) {
            view.SetName(null);
            return;
        }

        view.SetName(GetFieldName());
    }

    string GetFieldName() => MB.WorldStateService.GetDisplayNameFor(CubicPos);

    public void SetAsCity(int population, int score) {
        SetCompletedState(population, score);
        SetUpView();
        SetUpName();
    }

    void ResetView() {
        view.ResetView();
    }

    void SetCompletedState(int population, int score) {
        WorldMapService.SetAsCity(CubicPos, population, score);
        SetTaken(State);

        // Neighbours whose biome has the nearby-reward flag are also marked as taken.
        foreach (var adjacentField in AdjacentFields) {
            if (adjacentField.Biome.haseNearbyReward) {
                SetTaken(adjacentField.State);
            }
        }
    }

    void SetTaken(WorldFieldState state) {
        // Marking a field is idempotent, so an already taken state is left as is.
        if (state.taken)
            return;

        state.taken = true;
    }

    public void DestroyCity() {
        Assert.IsTrue(IsCity());
        HideName();
    }

    public void HideName() => view.SetName(null);

    public bool IsSealedBiome() => Biome == MB.Settings.worldConfig.sealedBiome;

    public bool IsCity() => MB.WorldStateService.WorldState.cities.ContainsKey(CubicPos);
    public bool IsCapitalField() => WorldMapService.IsCapital(CubicPos);
    /// <summary>
    /// True for the ring of fields at distance one around the center.
    /// </summary>
    public bool IsCapitalSurroundingField() => CubicPos.CubicDistanceToCenter() == 1;

    public void Highlight(bool isNearby) {
        // Base currency is shown for every field, but the highlight applies only to biomes that
        // can be picked.
        view.ShowBaseCurrency(MB.MetaEconomyService.GetCurrencyFor(State, isNearby), CubicPos, !State.taken);
        if (Biome.canBePicked) {
            view.Highlight(!State.taken);
        }
    }

    public void Unhighlight() {
        view.HideBaseCurrency();
        if (Biome.canBePicked) {
            view.Unhighlight();
        }
    }

    /// <summary>
    /// Every field costs the same 1 for pathfinding.
    /// </summary>
    public float GetPathfinidngCost() => 1f;

    public void Dispose() {
        if (HasMesh()) 
            ReleaseMesh();
    }

    [Button]
    void EditorSetUp() {
        this.EnsureComponent(view, out view);
        this.EnsureComponent(meshParent, out meshParent, "MeshParent");
    }
}
}
