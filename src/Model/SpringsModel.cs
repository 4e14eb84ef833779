/*
 * Defines a settings asset of weighted spring candidates. Each candidate has a 0–100 weight, a
 * level and a SpringModel, exposed as its Value.
 */
using System;
using UnityEngine;
using Sirenix.OdinInspector;

namespace Rendania.Model {
  [CreateAssetMenu(menuName = "Rendania/Settings/Springs Container")]
  public class SpringsContainer : SO {

    /// <summary>
    /// No sort helper is defined here, so entries keep the order set in the inspector.
    /// </summary>
    public SpringChance[] springs;
  }

  [Serializable]
  public class SpringChance : IWeightable<SpringModel> {

    [Range(0, 100)]
    [SerializeField] int weight = 100;
    public int Weight => weight;

    public int level;

    public SpringModel spring;
    public SpringModel Value => spring;
  }

}
