/*
 * Scatters a small cluster of grass-growth requests on sand fields next to the building or deposit
 * that the effect is applied to. OnApply turns the context id into a map object.
 * FiendStartingField picks a random free sand field in a ring around that object.
 * FindFieldsToSpawn grows a cluster from that field, one free neighbour at a time. Each chosen
 * field is then published on the blackboard's grass-grow stream. The private list resultCache is
 * shared by every step as scratch space, so a call must finish with the list before the next step
 * clears it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rendania.Model.Effects
{
  [CreateAssetMenu(menuName = "Rendania/Effects/Spawn Fertile Soil Around")]
  public class SpawnFertileSoilAroundEffectModel : EffectModel
  {
    /// <summary>
    /// Range for the total cluster size, starting field included; FindFieldsToSpawn subtracts one
    /// for the starting field.
    /// </summary>
    public Vector2Int amount = new Vector2Int(4, 6);
    /// <summary>
    /// Serves first as the candidate list for the starting field and then as the growing cluster.
    /// CanSpawnOn also reads it to reject fields that are already picked.
    /// </summary>
    private List<Vector2Int> resultCache = new List<Vector2Int>();
    /// <summary>
    /// Filled lazily on the first search and kept for the life of this asset instance; GetNextField
    /// shuffles it again on every call.
    /// </summary>
    private Vector2Int[] directions;

    public override bool IsPerk => false;
    public override bool IsPositive => true;

    protected override void OnApply(EffectContextType contextType, int contextId)
    {
      // Only buildings and deposits have a map position to spawn around; any other context is
      // logged and ignored.
      if (contextType != EffectContextType.Deposit && contextType != EffectContextType.Building)
      {
        Log.Error($"{this} encountered context error! Expected any map object context but received {contextType}!");
        return;
      }
      
      // A missing building or deposit comes back as null, and SpawnAround drops null silently.
      SpawnAround(GetObjectFromContext(contextType, contextId));
    }
    
    /// <summary>
    /// Returns null when the id no longer exists in its service.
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
          // Unreachable from OnApply, which filters the context first; it guards direct calls with
          // other context types.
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
    /// Scans offsets from -1 to Size+1 inclusive on both axes. For a 2x2 object that is a 5x5 block
    /// of 25 fields, the object's own cells included. Every field that passes CanSpawnOn goes into
    /// resultCache, and one of them is picked at random.
    /// </summary>
    private Vector2Int FiendStartingField(IMapObject mapObject)
    {
      // Must be cleared first because CanSpawnOn rejects fields that are still listed from the
      // previous search.
      resultCache.Clear();
      
      for (int x = -1; x <= mapObject.Size.x + 1; x++)
      {
        for (int y = -1; y <= mapObject.Size.y + 1; y++)
        {
          if (CanSpawnOn(mapObject.Field + new Vector2Int(x, y)))
            resultCache.Add(mapObject.Field + new Vector2Int(x, y));
        }        
      }

      if (resultCache.Count > 0)
        return resultCache.RandomElement();

      // Sentinel for "nothing free"; FindFieldsToSpawn then returns an empty list.
      return Constants.Vector2IntNone;
    }

    /// <summary>
    /// Iterates the shared resultCache returned by FindFieldsToSpawn, so it must run before
    /// anything clears that list again.
    /// </summary>
    private void SpawnAround(List<Vector2Int> fields)
    {
      foreach (Vector2Int field in fields)
      {
        SO.GameBlackboardService.OnGrassGrowRequested.OnNext(field);
      }
    }

    private List<Vector2Int> FindFieldsToSpawn(Vector2Int center)
    {
      // Throws away the candidate list from FiendStartingField, keeping only the chosen centre
      // passed in.
      resultCache.Clear();

      if (directions == null || directions.Length == 0)
        directions = Constants.Directions.ShuffleToNew();

      if (center == Constants.Vector2IntNone)
      {
        return resultCache;
      }
      
      resultCache.Add(center);

      // The centre already counts as one field. If Random yields 5, the loop below looks for four
      // more.
      int amount = this.amount.Random() - 1;

      for (int i = 0; i < amount; i++)
      {
        Vector2Int next = GetNextField();

        // Stops early when no chosen field has a free neighbour, so the cluster can end up smaller
        // than the rolled amount.
        if (next == Constants.Vector2IntNone)
          break;
        
        resultCache.Add(next);
      }

      return resultCache;
    }

    /// <summary>
    /// Tries the chosen fields and the directions in shuffled order, so the cluster grows in random
    /// directions. Returns the first free neighbour found, or the sentinel when none is left.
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
    /// A field qualifies when it is inside the map, is sand, is empty, has no ore, and is not
    /// already picked.
    /// </summary>
    private bool CanSpawnOn(Vector2Int field)
    {
      return SO.MapService.InBounds(field)
        && GetField(field).Type == FieldType.Sand
        && SO.MapService.IsFieldEmpty(field)
        && !SO.OreService.HasOre(field)
        && !resultCache.Contains(field);
    }

    private View.Field GetField(Vector2Int field) => SO.MapService.GetField(field);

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

    protected override bool Fits()
    {
      // Adds one more condition to the base check, using the fitness service's NoGrassOnMap
      // result.
      return base.Fits() && !SO.FitnessService.NoGrassOnMap();
    }
  }
}
