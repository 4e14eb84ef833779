/*
 * Indexes mines by the good they produce and tracks ore deposits by grid field. On load, each mine
 * recipe adds its mine to MinesMatrix under the produced good's name. Ore instances are registered
 * and unregistered by field, and lookups report whether a field, or the footprint of a map object,
 * holds ore.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.MapObjects;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Services
{
  public class OreService : GameService, IOreService
  {
    public Subject<Mine> OnHighlightRequested { get; } = new();
    public Subject<Mine> OnUnhiglightRequested { get; } = new();
    public Dictionary<string, List<MineModel>> MinesMatrix { get; } = new();
    public Dictionary<Vector2Int, Ore> Ore { get; } = new();
    protected override IService[] GetDependencies() => new IService[] { Serviceable.GameContentService };

    protected override UniTask OnLoading() {
      PrepareMinesMatrix();

      return base.OnLoading();
    }

    void PrepareMinesMatrix() {
      foreach (BuildingModel model in Serviceable.Settings.Buildings) {
        if (model is not MineModel mine)
          continue;

        foreach (MineRecipeModel recipe in mine.recipes) {
          AddRecipeToMatrix(recipe, mine);
        }
      }
    }

    /// <summary>
    /// A mine with two recipes for the same good appears twice in that good's list.
    /// </summary>
    void AddRecipeToMatrix(MineRecipeModel recipe, MineModel mine) {
      if (!MinesMatrix.ContainsKey(recipe.producedGood.Name))
        MinesMatrix.Add(recipe.producedGood.Name, new List<MineModel>());

      MinesMatrix[recipe.producedGood.Name].Add(mine);
    }

    /// <summary>
    /// A duplicate field still throws from Dictionary.Add when assertions are off.
    /// </summary>
    public void Register(Ore ore) {
      if (DebugModes.Assertions)
        Assert.IsFalse(Ore.ContainsKey(ore.Field), $"Cant register {ore} - another ore is already on that field!");

      Ore.Add(ore.Field, ore);
    }

    public void Unregister(Ore ore) {
      if (DebugModes.Assertions)
        Assert.IsTrue(Ore.ContainsKey(ore.Field), $"No ore registered on {ore.Field}");

      // Unregistering also removes the field from the world ore state, not only from this index.
      Serviceable.StateService.World.ore.Remove(ore.Field);
      Ore.Remove(ore.Field);
    }

    public bool HasOre(Vector2Int field) => Ore.ContainsKey(field);
    public bool HasOre(int x, int y) => HasOre(new(x, y));
    public bool HasAvailableOre(Vector2Int field) => HasOre(field) && Serviceable.MapService.IsFieldEmpty(field);
    /// <summary>
    /// Throws KeyNotFoundException for a field without ore, so check HasOre first.
    /// </summary>
    public Ore GetOre(Vector2Int field) => Ore[field];
    public Ore GetOre(int x, int y) => GetOre(new(x, y));

    public Ore[] GetOreUnder(IMapObject mapObject) => GetOreUnder(mapObject.Position.ToGrid(), mapObject.Size);

    /// <summary>
    /// Scans the rectangle from isoPos over size. For example, position (3,4) with size (2,2)
    /// checks (3,4), (3,5), (4,4) and (4,5). A zero size returns an empty array.
    /// </summary>
    Ore[] GetOreUnder(Vector2Int isoPos, Vector2Int size) {
      List<Ore> result = new();

      for (int x = isoPos.x; x < isoPos.x + size.x; x++) {
        for (int y = isoPos.y; y < isoPos.y + size.y; y++) {
          if (HasOre(new(x, y)))
            result.Add(GetOre(new(x, y)));
        }
      }

      return result.ToArray();
    }
  }
}
