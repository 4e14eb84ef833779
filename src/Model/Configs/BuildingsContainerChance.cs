/*
 * Serializable weighted entry that exposes a building set and its weight through IWeightable, plus
 * an integer range.
 */
using UnityEngine;

namespace Rendania.Model.Configs
{
  [System.Serializable]
  public class BuildingsContainerChance : IWeightable<BuildingsContainer>
  {
    /// <summary>
    /// The Range attribute bounds only the inspector slider to 0 through 100.
    /// </summary>
    [SerializeField, Range( 0, 100 )]
    int weight = 100;

    [Range( -5, 15 )]
    public Vector2Int range;
    public BuildingsContainer set;

    public int Weight => weight;
    public BuildingsContainer Value => set;
  }
}
