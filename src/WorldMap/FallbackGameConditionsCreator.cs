/*
 * Produces regular game conditions from automatic picks. These are a random pickable biome, a
 * newly generated caravan, the first pickable difficulty unless a debug difficulty is set, and a
 * random untaken field other than the centre. All are passed, with a final argument of 0, to the
 * inherited CreateConditions.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Controller.Generator;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Services;
using Rendania.Services.Meta;
using UnityEngine;

namespace Rendania.WorldMap {
  public class FallbackGameConditionsCreator : RegularGameConditionsCreator {

    public void CreateConditions() {
      CreateConditions(GetRandomBiome(), GenerateRandomCaravan(), GetDifficulty(), GetRandomField(), 0);
    }

    BiomeModel GetRandomBiome()
      => Settings.biomes.Where(b => b.canBePicked).RandomElement(null);

    Vector3Int GetRandomField()
      => WorldStateService.Fields.Values.Where(f => !f.taken && f.field != Vector3Int.zero).RandomElement(null).field;

    EmbarkCaravanState GenerateRandomCaravan()
      => new CaravanGenerator(RNG.Int(), 1, WorldStateService.CycleEffects).Generate().First();

    DifficultyModel GetDifficulty() {
      if (IsDebugMode && Build.debugDifficulty != null) return Build.debugDifficulty;
      return Settings.difficulties.Where(d => d.canBePicked).First();
    }

    /// <summary>
    /// In debug mode the debug modifier list is used no matter which field is given.
    /// </summary>
    protected override List<string> GetModifiersInfluencing(Vector3Int field) {
      if (IsDebugMode) return Build.debugModifiers.ToNamesList();
      return WorldStateService.GetModifiersInfluencing(field);
    }

  }
}
