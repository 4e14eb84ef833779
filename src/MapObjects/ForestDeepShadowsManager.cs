/*
 * Maintains the deep-forest fog over natural resources hidden inside the forest. On setup it
 * builds a fog mesh over each resource counted as surrounded and marks those resources covered.
 * When a resource is removed, or two frames after a glade is revealed, fog is hidden on the four
 * orthogonal neighbours and those resources switch to their on-edge look. This way the forest
 * opens up outward from cleared fields. Map size is cached first because the surrounded test
 * depends on it.
 */
using Rendania.Model;
using Rendania.Model.State;
using static Rendania.Services.Serviceable;
using Rendania.View.Utils;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace Rendania.MapObjects
{
public class ForestDeepShadowsManager : GameMB
{
    [SerializeField] private MeshGridShapeGenerator mesh;
    
    private Vector2 mapSize;

    private void Start()
    {
        CallWhenGameReady(SetUp);
    }

    private void SetUp()
    {
        CacheMapSize();
        AdjustMaterial();
        SetUpInitialState();

        GameMB.ResourcesService.OnResourceRemoved.Subscribe(UncoverNeighbours).AddTo(this);
        GladesService.OnGladeRevealed.DelayFrame(2).Subscribe(OnGladeRevealed);
    }

    private void AdjustMaterial()
    {
        mesh.SetMaterial(GameBlackboardService.DeepForestFogMaterial.Value);
    }

    private void CacheMapSize()
    {
        mapSize = new Vector2(MapService.Fields.width, MapService.Fields.height);
    }

    private void SetUpInitialState()
    {
        // Fields are taken with gladeIsEdge false, so resources that only border glades still
        // start covered.
        mesh.Create(GetInitiallyCoveredFields(gladeIsEdge: false));
        
        foreach (var field in GetInitiallyCoveredFields(gladeIsEdge: false))
        {
            SetAsCovered(field);
        }
    }

    private List<Vector2Int> GetInitiallyCoveredFields(bool gladeIsEdge)
    {
        return GameMB.ResourcesService.NaturalResources.Values
            .Where(r => IsSurroundedByResources(r, gladeIsEdge))
            .Select(r => r.Field)
            .ToList();
    }

    /// <summary>
    /// Clears the fog on the removed resource's own field before exposing its neighbours.
    /// </summary>
    private void UncoverNeighbours(NaturalResource resource)
    {
        mesh.HideField(resource.Field);
        UncoverNeighbours(resource.Field);
    }

    private void UncoverNeighbours(Vector2Int field)
    {
        if (GameMB.ResourcesService.HasNaturalResource(field + new Vector2Int(-1, 0)))
            SetAsOnEdge(GameMB.ResourcesService.GetNaturalResource(field + new Vector2Int(-1, 0)));

        if (GameMB.ResourcesService.HasNaturalResource(field + new Vector2Int(1, 0)))
            SetAsOnEdge(GameMB.ResourcesService.GetNaturalResource(field + new Vector2Int(1, 0)));

        if (GameMB.ResourcesService.HasNaturalResource(field + new Vector2Int(0, 1)))
            SetAsOnEdge(GameMB.ResourcesService.GetNaturalResource(field + new Vector2Int(0, 1)));

        if (GameMB.ResourcesService.HasNaturalResource(field + new Vector2Int(0, -1)))
            SetAsOnEdge(GameMB.ResourcesService.GetNaturalResource(field + new Vector2Int(0, -1)));
    }

    /// <summary>
    /// Example: a resource at (5,5) has resources at (6,5), (5,4) and (5,6), and a glade field
    /// without a resource at (4,5). With gladeIsEdge false it is surrounded, because IsVisible
    /// treats the glade as hidden. With gladeIsEdge true, (4,5) counts as open and the resource is
    /// not surrounded.
    /// </summary>
    private bool IsSurroundedByResources(NaturalResource resource, bool gladeIsEdge)
    {
        // Resources on the outermost row or column stay covered whatever their neighbours are.
        if (IsOnMapEdge(resource))
            return true;

        if (IsVisible(resource, new Vector2Int(-1, 0), gladeIsEdge))
            return false;

        if (IsVisible(resource, new Vector2Int(1, 0), gladeIsEdge))
            return false;

        if (IsVisible(resource, new Vector2Int(0, 1), gladeIsEdge))
            return false;

        if (IsVisible(resource, new Vector2Int(0, -1), gladeIsEdge))
            return false;

        return true;
    }

    /// <summary>
    /// A neighbour is open only when it holds no natural resource and, unless gladeIsEdge is set,
    /// is not a glade field.
    /// </summary>
    private bool IsVisible(NaturalResource resource, Vector2Int offset, bool gladeIsEdge)
    {
        if (!gladeIsEdge && IsGlade(resource.Field + offset))
            return false;

        return !GameMB.ResourcesService.HasNaturalResource(resource.Field + offset);
    }

    private void OnGladeRevealed(GladeState glade)
    {
        foreach (Vector2Int field in glade.fields)
        {
            // Fields still holding a resource are skipped; only open glade fields expose their
            // neighbours.
            if (GameMB.ResourcesService.HasNaturalResource(field))
                continue;

            UncoverNeighbours(field);
        }
    }

    private bool IsGlade(Vector2Int field)
    {
        return GladesService.IsGlade(field);
    }

    private void SetAsOnEdge(NaturalResource resource)
    {
        mesh.HideField(resource.Field);
        resource.SetAsOnEdge();
    }

    private void SetAsCovered(Vector2Int pos)
    {
        GameMB.ResourcesService.GetNaturalResource(pos).SetAsCovered();
    }

    /// <summary>
    /// On a 64 by 64 map, x or y equal to 0 or 63 counts as the map edge.
    /// </summary>
    private bool IsOnMapEdge(NaturalResource resource)
    {
        return resource.Field.x == 0 || resource.Field.x == (mapSize.x - 1)
            || resource.Field.y == 0 || resource.Field.y == (mapSize.y - 1);
    }

    private void HideAll()
    {
        foreach (var r in GameMB.ResourcesService.NaturalResources.Values)
            r.SetActive(false);
    }

    private void ShowAll()
    {
        foreach (var r in GameMB.ResourcesService.NaturalResources.Values)
            r.SetActive(true);
    }
}
}
