/*
 * Defines a settings asset of deposit tables keyed by level. Each level lists resource deposits
 * with an amount from 0 to 10.
 */
using System;
using System.Linq;
using UnityEngine;
using Sirenix.OdinInspector;

namespace Rendania.Model {

  [CreateAssetMenu(menuName = "Rendania/Settings/Deposits Container")]
  public class DepositsContainer : SO {

    public DepositLevel[] levels;

    /// <summary>
    /// Sorts levels ascending and records the change under the "Sorting" undo label.
    /// </summary>
    void Sort() {
      levels = levels.OrderBy(r => r.level).ToArray();
      RegisterForUndo(this, "Sorting");
    }
  }

  [Serializable]
  public class DepositLevel {
    public int level;
    public ResourceDepositChance[] chances;
  }

  [Serializable]
  public class ResourceDepositChance {
    [Range(0, 10)]
    public int amount;
    public ResourceDepositModel deposit;
  }
}
