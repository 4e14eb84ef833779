/*
 * Serializable pairing of an integer range with a list of weighted building sets.
 */
using System;
using UnityEngine;

namespace Rendania.Model.Configs
{
  [Serializable]
  public class BlueprintsRange
  {
    public Vector2Int range;
    public BuildingsWeightedContainer[] sets;
  }
}
