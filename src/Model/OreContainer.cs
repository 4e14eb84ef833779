/*
 * Defines a settings asset of ore tables keyed by level. Each level lists ore models with an
 * amount from 0 to 10.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using System;

namespace Rendania.Model {
  [CreateAssetMenu(menuName = "Rendania/Settings/Ore Container")]
  public class OreContainer : SO {

    public OreLevel[] levels;

  }

  [Serializable]
  public class OreLevel {
    public int level;
    public OreChance[] chances;
  }

  [Serializable]
  public class OreChance {
    [Range(0, 10)]
    public int amount;
    public OreModel ore;
  }

}
