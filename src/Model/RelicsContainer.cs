/*
 * Defines a settings asset of relic candidates. Each candidate has an active flag, a 0–100 weight,
 * a 0–1 chance, a uniqueness flag, a level and a RelicModel.
 */
using System;
using System.Linq;
using UnityEngine;
using Sirenix.OdinInspector;
using Rendania.Buildings;

namespace Rendania.Model {

  [CreateAssetMenu(menuName = "Rendania/Settings/Relics Container")]
  public class RelicsContainer : SO {

    public RelicChance[] relics;

    /// <summary>
    /// Same ordering as the other containers: level ascending, then weight descending. The sort is
    /// registered for undo.
    /// </summary>
    void Sort() {
      relics = relics.OrderBy(r => r.level).ThenByDescending(r => r.Weight).ToArray();
      RegisterForUndo(this, "Sorting");
    }
  }

  [Serializable]
  public class RelicChance : IWeightable<RelicModel> {

    public bool isActive = true;

    [Range(0, 100)]
    [SerializeField] int weight = 100;
    public int Weight => weight;

    /// <summary>
    /// Kept separate from weight, limited to 0–1 and defaulting to 1.
    /// </summary>
    [Range(0, 1)]
    public float chance = 1;

    public bool forceUniqueness;
    public int level;

    public RelicModel relic;
    public RelicModel Value => relic;
  }

}
