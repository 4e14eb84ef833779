/*
 * Tunable settings for generating the world map: its size, ranges for modifier and event counts,
 * seal spacing, weight offsets, a default biome and per-biome placement rules.
 */
using System;

namespace Rendania.WorldMap.Model
{
    [UnityEngine.CreateAssetMenu(menuName = "Rendania/World/Generation Model")]
    public class WorldGenerationModel : SO
    {
        /// <summary>
        /// The fog code reads this value to size the mask camera and the fog shader value; both
        /// grow linearly with it.
        /// </summary>
        public int size = 6;
        public UnityEngine.Vector2Int modifiersAmount = new UnityEngine.Vector2Int(8, 10);
        public UnityEngine.Vector2Int eventsAmount = new UnityEngine.Vector2Int(8, 10);
        public int minDistanceBetweenSeals = 4;
        public int negativeModifiersWeightOffset;
        public int positiveModifiersWeightOffset;
        public BiomeModel defaultBiome;
        public BiomeGenerationRule[] biomesRules;
    }
    
    [Serializable]
    public class BiomeGenerationRule
    {
        public BiomeModel biome;

        /// <summary>
        /// Range attributes only clamp inspector input; generationTreshold has no such limit.
        /// </summary>
        [UnityEngine.Range(0, 20)]
        public int minDistanceFromCapital = 1;
        
        [UnityEngine.Range(0, 1f)]
        public float horizontalDistribution = 0.2f;
        
        [UnityEngine.Range(0, 1f)]
        public float verticalDistribution = 0.3f;
        
        public float generationTreshold = 0.79f;
    }
}
