/*
 * Editor-created asset holding world-map settings. It covers special biomes, the generation model,
 * boundary colors, the default city prefab, seal and contract thresholds, and the fog toggle. It
 * also holds city display data and the cycle, map and trade distances and counts.
 */
using Rendania.Model;
using Rendania.Model.Meta;
using Rendania.WorldMap.Controllers;
using UnityEngine;

namespace Rendania.WorldMap.Model
{
    [CreateAssetMenu(menuName = "Rendania/Configs/World")]
    public class WorldConfig : SO
    {
        public BiomeModel capitalBiome;
        public BiomeModel sealedBiome;
        public WorldGenerationModel generationModel;

        [Header("Colors")]
        public Color playerBoundaryColor;
        public Color capitalBoundaryColor;

        [Header("Prefabs")]
        public WorldCity cityDefaultPrefab;

        public WorldSealModel minSealToUnlockContracts;

        public CycleEffectModel[] negativeModifiersRewards;

        [Header("Fog of War")]
        public bool isFogActive;

        [Header("Display")]
        public Sprite[] citiesSprites;
        public LocaText[] citiesNames;

        [Header("Map")]
        public int capitalRange = 1;

        [Header("Cycle")]
        public int baseYearsInCycle = 4;
        public int minYearsPerTown = 3;
        public int metaValueForSeal = 4;
        public int maxContractedSeals = 3;

        [Header("Map")]
        public int maxDistanceToStartTown = 4;
        public int ringsOfDifficultySealsOffset = 1;
        public int revealDistance = 2;

        [Header("Trade")]
        public int tradeRoutesDistance = 4;
    }
}
