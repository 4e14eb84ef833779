/*
 * Defines a settings asset of effect rewards, each with an active flag, a 0–100 weight and a
 * level, exposed through IWeightable.
 */
using System;
using System.Linq;
using UnityEngine;
using Sirenix.OdinInspector;
using Rendania.Buildings;

namespace Rendania.Model {

  [CreateAssetMenu(menuName = "Rendania/Settings/Rewards Container")]
  public class RewardsContainer : SO {

    public RewardChance[] rewards;

    /// <summary>
    /// Sorts by level ascending, then weight descending. Unlike the relic and deposit sorts, it
    /// registers no undo.
    /// </summary>
    void Sort() {
      rewards = rewards.OrderBy(r => r.level).ThenByDescending(r => r.Weight).ToArray();
    }
  }

  [Serializable]
  public class RewardChance : IWeightable<EffectModel> {

    public bool isActive = true;

    /// <summary>
    /// Defaults to 1, while most other chance types here default to 100, so new entries start with
    /// a low relative weight.
    /// </summary>
    [Range(0, 100)]
    [SerializeField] int weight = 1;
    public int Weight => weight;

    public int level;

    public EffectModel reward;
    public EffectModel Value => reward;
  }
}
