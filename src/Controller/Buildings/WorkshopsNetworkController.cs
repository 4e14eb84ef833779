/*
 * Draws lines from a workshop to the buildings that can supply it, while its network view is
 * requested. The goods of interest are all allowed ingredients of the workshop's active recipes.
 * The network is every other local storage within distance whose owner's model is a source of any
 * of those goods, plus the storage nearest the workshop entrance. Lines come from a reusable
 * LineRenderer list, and unused ones are hidden. While a workshop is current, Update rebuilds
 * everything when it moves or rotates, or after forcedUpdateInterval seconds of unscaled time. The
 * view is hidden when the workshop is destroyed or released.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Services;
using UniRx;
using UnityEngine;

namespace Rendania.Controller.Buildings
{
public class WorkshopsNetworkController : GameMB
{
    [Header("Settings")]
    [SerializeField]
    private float height = 0.1f;

    [SerializeField]
    private float forcedUpdateInterval = 1f;

    /// <summary>
    /// Rebuilt on each update. Contains checks keep each good listed once, even when several
    /// recipes share it.
    /// </summary>
    private readonly List<GoodModel> goodsCache = new List<GoodModel>();
    private readonly List<Building> network = new List<Building>();

    [SerializeField]
    private List<LineRenderer> lines;

    private Workshop current;
    private Vector2Int lastField;
    private int lastRotation;
    private float lastUpdateTime;

    private void Start()
    {
        CallWhenGameReady(SetUp);
    }

    private void SetUp()
    {
        PrepareForEvents();
    }

    private void PrepareForEvents()
    {
        GameBlackboardService.WorkshopNetworkRequested
            .Subscribe(ShowNetwork)
            .AddTo(this);

        GameBlackboardService.WorkshopNetworkReleased
            .Subscribe(HideNetwork)
            .AddTo(this);
    }

    /// <summary>
    /// Update also calls this to rebuild, and SetAsCurrent restarts the forced-rebuild timer each
    /// time.
    /// </summary>
    private void ShowNetwork(Workshop workshop)
    {
        SetAsCurrent(workshop);
        UpdateNetwork(workshop);
    }

    private void UpdateNetwork(Workshop workshop)
    {
        FillGoodsCache(workshop);
        FillNetwork(workshop);
        ShowStoragesNetwork(workshop);
    }

    private void SetAsCurrent(Workshop workshop)
    {
        lastField = workshop.Field;
        lastRotation = workshop.Rotation;
        current = workshop;
        lastUpdateTime = Time.unscaledTime;
    }

    private void FillGoodsCache(Workshop workshop)
    {
        goodsCache.Clear();
        foreach (var recipe in workshop.state.recipes)
        {
            if (!recipe.active)
                continue;

            foreach (var slot in recipe.ingredients)
            {
                foreach (var ingredient in slot)
                {
                    if (ingredient.allowed
                        && !goodsCache.Contains(MB.Settings.GetGood(ingredient.good)))
                    {
                        goodsCache.Add(MB.Settings.GetGood(ingredient.good));
                    }
                }
            }
        }
    }

    private void FillNetwork(Workshop workshop)
    {
        network.Clear();
        foreach (var storage in StorageService.LocalStorages.Values)
        {
            // The workshop's own storage is not part of its network.
            if (storage.Owner == workshop)
                continue;

            if (!StorageService.InDistance(storage, workshop))
                continue;

            if (goodsCache.Any(storage.Owner.BuildingModel.IsSourceOf))
            {
                network.Add(storage.Owner);
            }
        }

        // The nearest storage is added regardless of goods. Its 2D entrance maps to X and Z at
        // height 0. A null result is skipped when the lines are drawn.
        network.Add(BuildingsFinderService.FindNearestStorage(new Vector3(workshop.EntranceCenter.x, 0, workshop.EntranceCenter.y)));
    }


    private void ShowStoragesNetwork(Workshop workshop)
    {
        var index = 0;
        foreach (var building in network)
        {
            if (building == null)
                continue;

            // index advances only for drawn buildings, so lines are used contiguously. GetOrCreate
            // extends the list when there are more buildings than lines.
            SetUpLine(this.GetOrCreate(lines, index++), workshop, building);
        }

        this.HideRest(lines, index);
    }

    private void SetUpLine(LineRenderer line, Workshop workshop, Building building)
    {
        // Position 0 is at the supplier's entrance and position 1 at the workshop's entrance, both
        // lifted to height.
        line.SetPosition(0, new Vector3(building.EntranceCenter.x, height, building.EntranceCenter.y));
        line.SetPosition(1, new Vector3(workshop.EntranceCenter.x, height, workshop.EntranceCenter.y));
        line.SetActive(true);
    }

    private void HideNetwork()
    {
        this.HideRest(lines, 0);

        current = null;
        // Sentinel values, so a later workshop never matches a stale field or rotation.
        lastField = Constants.Vector2IntNone;
        lastRotation = -1;
    }

    private void Update()
    {
        // Hiding runs first, so a destroyed workshop is cleared before any rebuild is considered.
        CheckForHiding();

        if (ShouldUpdateNetwork())
        {
            ShowNetwork(current);
        }
    }

    private bool ShouldUpdateNetwork()
    {
        if (current == null)
            return false;
        
        if (current.Field != lastField)
            return true;

        if (current.Rotation != lastRotation)
            return true;

        // Example: with lastUpdateTime 10 and an interval of 1, a rebuild happens once unscaled
        // time passes 11, even if nothing moved.
        if (Time.unscaledTime > lastUpdateTime + forcedUpdateInterval)
            return true;

        return false;
    }

    private void CheckForHiding()
    {
        if (current == null || current.Destroyed)
        {
            HideNetwork();
        }
    }
    
    private void EditorSetUp()
    {
        this.EnsureArray(lines, out lines, null, 0);
    }
}
}
