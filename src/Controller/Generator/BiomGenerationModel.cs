/*
 * Asset-backed settings for glade-based biome generation. They give the starting glade assets, an
 * ordered list of levels that grow outward from the previous level, and extra passes anchored on
 * chosen levels. Each level holds min and max ranges for count, distance, per-axis jitter and
 * angle between siblings, plus a weighted pool of glade assets.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;
using Rendania.Model;

namespace Rendania.Controller.Generator
{
    [CreateAssetMenu(menuName = "Rendania/Settings/Biom Generation Config")]
    public class BiomGenerationModel : SO
    {
        /// <summary>
        /// Assets for the starting glades, which are level 0 in GladeIteration.parentLevel
        /// numbering.
        /// </summary>
        public TextAsset[] initialGlades;

        [Tooltip("Main iteration. Glades will created around the glades from previous level.")]
        public GladeLevel[] levels;

        [Tooltip("Extra iterations anchored on levels from the main. Perfect for having extra glades that does not have their own children. Run after main iteration is completed.")]
        public GladeIteration[] extraIterations;
    }

    [Serializable]
    public class GladeIteration
    {
        [Tooltip("0 based index. 0 is initial glade.")]
        public int parentLevel;

        public GladeLevel iteration;
    }

    [Serializable]
    public class GladeLevel
    {
        [Tooltip("Min & max, random amount of glades spawned from each parent. Glades will be spwaned only if they can fit.")]
        public Vector2Int amount;

        [Tooltip("Min & max, random distace from parent glade")]
        public Vector2 parentOffset = new Vector2(1, 3);

        [Tooltip("Min & max, random position added on X axis")]
        public Vector2 randomXDeviation = new Vector2(1, 3);

        [Tooltip("Min & max, random position added on Y axis ")]
        public Vector2 randomYDeviation = new Vector2(1, 3);

        [Tooltip("Min & max, random angle between glades of the same parent. Clockwise.")]
        public Vector2 angleRange = new Vector2(70, 90);

        [Tooltip("Min & max, random distace from parent glade")]
        public bool useInitialAngles;

        [Tooltip("Possible glades")]
        public GladeChance[] glades;
    }

    /// <summary>
    /// Exposes each glade asset with a weight through IWeightable, so a weighted pick can choose
    /// among the level's glades.
    /// </summary>
    [Serializable]
    public class GladeChance : IWeightable<TextAsset>
    {
        [RangeAttribute(0, 100)]
        [Tooltip("How likely is that glade to be picked")]
        [SerializeField]
        private int weight = 100;

        public TextAsset glade;

        public int Weight => weight;
        public TextAsset Value => glade;
    }
}
