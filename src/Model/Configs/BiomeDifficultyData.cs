/*
 * Serializable bundle that ties one difficulty to the generation, orders, hostility, blueprints
 * and reputation settings of a biome.
 */
using System;
using Rendania.Controller.Generator;

namespace Rendania.Model.Configs
{
  [Serializable]
  public class BiomeDifficultyData
  {
    public DifficultyModel difficulty;
    public BiomGenerationModel generation;
    public BiomeOrdersConfig orders;
    public HostilityDifficulty hostility;
    public BiomeBlueprintsConfig blueprints;
    public BiomeReputationConfig reputation;
  }
}
