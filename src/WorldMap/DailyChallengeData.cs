/*
 * Plain data for one daily challenge: seed, biome name, races, initial villagers, early and late
 * modifier names, embark effects and goods, and base rewards. All lists start empty rather than
 * null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Rendania.WorldMap {
  public class DailyChallengeData {

    public int seed;
    public string biome;
    public List<string> races = new();
    public List<string> initialVillagers = new();
    public List<string> earlyModifiers = new();
    public List<string> lateModifiers = new();
    public List<string> embarkEffects = new();
    public List<Rendania.Model.Good> embarkGoods = new();
    public List<Rendania.Model.MetaCurrency> baseRewards = new();

  }
}
