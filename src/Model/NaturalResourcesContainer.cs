/*
 * Defines a settings asset of natural resource rules, each a Perlin rule for one resource with a
 * minimum distance from the origin. An inspector button spaces the rules' generation thresholds
 * evenly.
 */
using UnityEngine;
using Rendania.Model.Generator;
using Rendania.Controllers.Generator;
using Sirenix.OdinInspector;
using System;

namespace Rendania.Model {
  [CreateAssetMenu(menuName = "Rendania/Settings/Trees Container")]
  public class NaturalResourcesContainer : SO {

    public NaturalResourceRule[] resourcesRules;

    /// <summary>
    /// Sets each threshold to i / n. With four rules, that gives 0, 0.25, 0.5 and 0.75, so the
    /// first rule always starts at 0 and the last stays below 1.
    /// </summary>
    [Button]
    void DistributeEvenly() {
      for (int i = 0; i < resourcesRules.Length; i++) {
        resourcesRules[i].generationTreshold = i * (1f / resourcesRules.Length);
      }
      // Marks the asset dirty even when there are no rules to change.
      SetAsDirty();
    }
  }

  [Serializable]
  public class NaturalResourceRule : PerlinRule<NaturalResourceModel> {

    public int minDistanceFromOrigin = 10;

    public NaturalResourceModel resource;
    public override NaturalResourceModel Value => resource;

  }

}
