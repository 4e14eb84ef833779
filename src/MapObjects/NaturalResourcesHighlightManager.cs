/*
 * Colours resources marked for harvest by whether any tracked camp is in range: in-range colour,
 * out-of-range colour, or the default colour once the highlight is released. It keeps a list of
 * camps, taken from finished camps and camp constructions at setup and updated on placement,
 * removal and moves. It also keeps the set of highlighted resources, and any camp change recolours
 * the whole set. While a camp is moved its copy stands in for it, and the set is recoloured every
 * 0.1 seconds so colours follow the copy.
 */
using Rendania.Buildings;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace Rendania.MapObjects
{
public class NaturalResourcesHighlightManager : GameMB
{
    private List<Camp> camps = new List<Camp>();
    private HashSet<NaturalResource> highlighted = new HashSet<NaturalResource>();
    private IDisposable movingRoutine;

    private void Start()
    {
        CallWhenGameReady(SetUp);
    }

    private void SetUp()
    {
        PrepareForEvents();
        CacheCamps();
        // Marked resources from a loaded game are coloured after camps are cached, so range is
        // judged against them.
        RestoreHighlight();
    }

    private void PrepareForEvents()
    {
        GameBlackboardService.OnResourceHighlightRequested.Subscribe(Highlight).AddTo(this);
        GameBlackboardService.OnResourceHighlightReleased.Subscribe(Unhighlight).AddTo(this);

        GameBlackboardService.BuildingPlaced.Subscribe(BuildingPlaced).AddTo(this);
        GameBlackboardService.FinishedBuildingRemoved.Subscribe(BuildingRemoved).AddTo(this);
        GameBlackboardService.UnfinishedBuildingRemoved.Subscribe(BuildingRemoved).AddTo(this);
        GameMB.ResourcesService.OnResourceRemoved.Subscribe(ResourceRemoved).AddTo(this);
        GameBlackboardService.BuildingMoveStarted.Subscribe(OnBuildingMoveStarted).AddTo(this);
        GameBlackboardService.BuildingMoveStartedCopy.Subscribe(OnBuildingMoveStartedCopy).AddTo(this);
        GameBlackboardService.BuildingMoveFinishedCopy.Subscribe(OnBuildingMoveFinishedCopy).AddTo(this);
        GameBlackboardService.BuildingMoveFinished.Subscribe(OnBuildingMoveFinished).AddTo(this);
        // Cancelled moves are handled like finished ones: the real camp is tracked again and the
        // copy is dropped.
        GameBlackboardService.BuildingMoveCanceled.Subscribe(OnBuildingMoveFinished).AddTo(this);
        GameBlackboardService.BuildingMoveCanceledCopy.Subscribe(OnBuildingMoveFinishedCopy).AddTo(this);
    }

    private void BuildingPlaced(Building building)
    {
        if (building is Camp camp)
        {
            TrackCamp(camp);
            RebuildHighlight();
        }
    }

    private void TrackCamp(Camp camp)
    {
        // Keeps the list free of duplicates, since a camp can arrive both from setup and from
        // events.
        if (camps.Contains(camp))
            return;

        camps.Add(camp);
    }

    private void BuildingRemoved(Building building)
    {
        if (building is Camp camp)
        {
            camps.Remove(camp);
            RebuildHighlight();
        }
    }

    private void CacheCamps()
    {
        foreach (Camp camp in GameMB.BuildingsService.Camps.Values)
        {
            TrackCamp(camp);
        }

        foreach (Building construction in GameMB.BuildingsService.Constructions.Values)
        {
            if (construction is Camp camp)
                TrackCamp(camp);
        }
    }

    private void RestoreHighlight()
    {
        foreach (NaturalResource resource in GameMB.ResourcesService.NaturalResources.Values)
        {
            if (resource.IsMarked())
                Highlight(resource);
        }
    }

    private void RebuildHighlight()
    {
        foreach (NaturalResource resource in highlighted)
            UpdateHighlightedColor(resource);
    }

    private void Highlight(NaturalResource res)
    {
        UpdateHighlightedColor(res);
        // The HashSet ignores repeats, but the colour is still refreshed on every request.
        highlighted.Add(res);
    }

    private void UpdateHighlightedColor(NaturalResource res)
    {
        res.View.SetColor(IsInRange(res)
            ? res.Model.highlightedTreesColor
            : res.Model.outOfRangeTreesColor);
    }

    private void Unhighlight(NaturalResource res)
    {
        res.View.SetColor(res.Model.defaultTreesColor);
        highlighted.Remove(res);
    }

    private void ResourceRemoved(NaturalResource res)
    {
        // Dropped so later rebuilds do not touch a removed resource.
        if (highlighted.Contains(res))
            highlighted.Remove(res);
    }

    /// <summary>
    /// Returns true at the first camp within the resources service's distance; with no camps, every
    /// resource is out of range.
    /// </summary>
    private bool IsInRange(NaturalResource res)
    {
        foreach (Camp camp in camps)
        {
            if (GameMB.ResourcesService.InDistance(camp, res))
                return true;
        }

        return false;
    }

    /// <summary>
    /// The real camp leaves the list while its copy is moved, so only the copy's position counts.
    /// </summary>
    private void OnBuildingMoveStarted(Building building)
    {
        if (building is Camp camp)
            camps.Remove(camp);
    }

    private void OnBuildingMoveStartedCopy(Building building)
    {
        if (building is Camp camp)
        {
            // Recolours every 0.1 seconds until OnBuildingMoveFinishedCopy disposes this
            // subscription.
            movingRoutine = RXService.Interval(0.1f, true).Subscribe(_ => RebuildHighlight()).AddTo(this);
            TrackCamp(camp);
            RebuildHighlight();
        }
    }

    private void OnBuildingMoveFinished(Building building)
    {
        if (building is Camp camp)
        {
            TrackCamp(camp);
            RebuildHighlight();
        }
    }

    private void OnBuildingMoveFinishedCopy(Building building)
    {
        if (building is Camp camp)
        {
            // Stops the periodic recolouring and drops the copy; OnBuildingMoveFinished adds the
            // real camp back.
            movingRoutine?.Dispose();
            camps.Remove(camp);
            RebuildHighlight();
        }
    }
}
}
