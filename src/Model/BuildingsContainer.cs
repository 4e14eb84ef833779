/*
 * Defines a settings asset listing building candidates. Each candidate has an active flag, a 0–100
 * weight, a level and a BuildingModel, and is exposed through IWeightable as its Value.
 */
using System;
using System.Linq;
using UnityEngine;
using Sirenix.OdinInspector;
using Rendania.Buildings;

namespace Rendania.Model {

  [CreateAssetMenu(menuName = "Rendania/Settings/Buildings Container")]
  public class BuildingsContainer : SO {

    public BuildingChance[] buildings;

    /// <summary>
    /// Orders entries by level ascending, then by weight descending within a level. For example,
    /// (level 1, w 50), (level 0, w 20), (level 0, w 80) becomes (0,80), (0,20), (1,50).
    /// </summary>
    void Sort() {
      buildings = buildings.OrderBy(r => r.level).ThenByDescending(r => r.Weight).ToArray();
    }
  }

  [Serializable]
  public class BuildingChance : IWeightable<BuildingModel> {

    public bool isActive = true;

    [Range(0, 100)]
    [SerializeField] int weight = 100;
    public int Weight => weight;

    public int level;

    public BuildingModel building;
    public BuildingModel Value => building;
  }

}
