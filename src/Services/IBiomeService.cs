/*
 * A read-only IGameService view of the current biome and its configs for graphics, orders,
 * generation, hostility, blueprints and reputation, plus the difficulty model and its index.
 */
using Rendania.Controller.Generator;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.WorldMap;

namespace Rendania.Services
{
  public interface IBiomeService : IGameService
  {
    BiomeModel CurrentBiome { get; }
    BiomeGraphicsConfig Graphics { get; }
    DifficultyModel Difficulty { get; }
    BiomeOrdersConfig Orders { get; }
    BiomGenerationModel Generation { get; }
    HostilityDifficulty Hostility { get; }
    BiomeBlueprintsConfig Blueprints { get; }
    BiomeReputationConfig Reputation { get; }
    int DifficultyIndex { get; }
  }
}
