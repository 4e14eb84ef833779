/*
 * Asset holding a float multiplayer value and a list of hostility levels, each storing
 * pointsToLeave.
 */
using System;
using UnityEngine;

namespace Rendania.Model.Configs
{
  [CreateAssetMenuAttribute( menuName = "Rendania/Configs/Hostility Difficulty" )]
  public class HostilityDifficulty : SO
  {
    public float multiplayer;

    public HostilityLevel[] levels;
  }

  [Serializable]
  public class HostilityLevel
  {
    public int pointsToLeave;
  }
}
