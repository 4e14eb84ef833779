/*
 * Sends ore spawn requests for a small cluster of fields around the building or deposit that the
 * effect is applied to. OnApply resolves the context id to a map object. FiendStartingField picks
 * its first free field. FindFieldsToSpawn grows a cluster of neighbours from there. Each field
 * becomes an OreSpawnRequest carrying the configured ore and is published on the blackboard's
 * ore-spawn stream. The list resultCache is shared scratch state: it holds the cluster, and
 * CanSpawnOn reads it to skip fields that are already taken.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rendania.Model.Effects
{
  [CreateAssetMenu(menuName = "Rendania/Effects/Spawn Ore Around")]
  public class SpawnOreAroundEffectModel : EffectModel
  {
    /// <summary>
    /// Put into every request; it is not checked for null here.
    /// </summary>
    public OreModel ore;
    /// <summary>
    /// Total cluster size range, centre included. With (1, 3) a roll of 1 yields only the centre
    /// field.
    /// </summary>
    public Vector2Int amount = new Vector2Int(1, 3);
    private List<Vector2Int> resultCache = new List<Vector2Int>();
    /// <summary>
    /// Filled lazily once per asset instance and reshuffled on each neighbour search.
    /// </summary>
    private Vector2Int[] directions;

    public override bool IsPerk => false;
    public override bool IsPositive => true;

    protected override void OnApply(EffectContextType contextType, int contextId)
    {
      // Only building and deposit contexts have a footprint to spawn around; other contexts are
      // logged and skipped.
      if (contextType != EffectContextType.Deposit && contextType != EffectContextType.Building)
      {
        Log.Error($"{this} encountered context error! Expected any map object context but received {contextType}!");
        return;
      }

      SpawnAround(GetObjectFromContext(contextType, contextId));
    }

    /// <summary>
    /// Returns null for an id that its service no longer knows; SpawnAround then does nothing.
    /// </summary>
    private IMapObject GetObjectFromContext(EffectContextType contextType, int contextId)
    {
      switch (contextType)
      {
        case EffectContextType.Building:
          if (!SO.BuildingsService.HasBuilding(contextId))
            return null;

          return SO.BuildingsService.GetBuilding(contextId);

        case EffectContextType.Deposit:
          if (!SO.DepositsService.HasDeposit(contextId))
            return null;

          return SO.DepositsService.GetDeposit(contextId);

        default:
          throw new System.NotImplementedException(contextType.ToString());
      }
    }

    private void SpawnAround(IMapObject mapObject)
    {
      if (mapObject == null)
        return;

      SpawnAround(FindFieldsToSpawn(FiendStartingField(mapObject)));
    }

    /// <summary>
    /// Prefers the object's centre cell. Otherwise it scans offsets -1 to Size inclusive in
    /// x-then-y order and returns the first free field, so the fallback is deterministic, not
    /// random.
    /// </summary>
    private Vector2Int FiendStartingField(IMapObject mapObject)
    {
      if (CanSpawnOn(mapObject.Center.ToGrid()))
        return mapObject.Center.ToGrid();

      for (int x = -1; x <= mapObject.Size.x; x++)
      {
        for (int y = -1; y <= mapObject.Size.y; y++)
        {
          if (CanSpawnOn(mapObject.Field + new Vector2Int(x, y)))
            return mapObject.Field + new Vector2Int(x, y);
        }
      }

      return Constants.Vector2IntNone;
    }

    /// <summary>
    /// Publishes one request per field of the shared resultCache list.
    /// </summary>
    private void SpawnAround(List<Vector2Int> fields)
    {
      foreach (Vector2Int field in fields)
      {
        SO.GameBlackboardService.OnOreSpawnRequested.OnNext(CreateSpawnRequest(field));
      }
    }
    
    private List<Vector2Int> FindFieldsToSpawn(Vector2Int center)
    {
      resultCache.Clear();

      if (directions == null || directions.Length == 0)
        directions = Constants.Directions.ShuffleToNew();

      // With no starting field, nothing is spawned and the empty list is returned.
      if (center == Constants.Vector2IntNone)
      {
        return resultCache;
      }

      resultCache.Add(center);

      // Minus one because the centre was already added.
      int amount = this.amount.Random() - 1;

      for (int i = 0; i < amount; i++)
      {
        Vector2Int next = GetNextField();

        // Ends the cluster early once no picked field has a free neighbour.
        if (next == Constants.Vector2IntNone)
          break;

        resultCache.Add(next);
      }

      return resultCache;
    }

    /// <summary>
    /// Walks the picked fields and the directions in shuffled order and returns the first neighbour
    /// that CanSpawnOn accepts, or the sentinel.
    /// </summary>
    private Vector2Int GetNextField()
    {
      foreach (Vector2Int field in resultCache.Shuffle())
      {
        foreach (Vector2Int direction in directions.Shuffle())
        {
          if (CanSpawnOn(field + direction))
            return field + direction;
        }
      }

      return Constants.Vector2IntNone;
    }

    /// <summary>
    /// A field is free when it is in bounds, has no ore in the world state, and is not already in
    /// the cluster. Terrain type is not checked.
    /// </summary>
    private bool CanSpawnOn(Vector2Int field)
    {
      return SO.MapService.InBounds(field)
        && !SO.StateService.World.ore.ContainsKey(field)
        && !resultCache.Contains(field);
    }

    protected override void OnRemove(EffectContextType contextType, int contextId)
    {
    }

    public override string GetAmountText() => null;

    protected override Sprite GetDefaultIcon() => overrideIcon;

    protected override Color GetTypeColor() => SO.Settings.RewardColorCommonPositive;

    public override bool HasImpactOn(Buildings.BuildingModel building)
    {
      return false;
    }

    /// <summary>
    /// Builds a fresh request object for each field.
    /// </summary>
    public OreSpawnRequest CreateSpawnRequest(Vector2Int field)
    {
      return new OreSpawnRequest()
      {
        field = field,
        ore = ore,
      };
    }
  }

  public class OreSpawnRequest
  {
    public Vector2Int field;
    public OreModel ore;
  }
}
