using UnityEngine;

namespace Rendania
{
    /// <summary>
    /// Game-wide random numbers drawn from the engine's global random, so a game seeded through
    /// UnityEngine.Random.InitState (GameLoader.SetSeed) repeats its rolls.
    /// </summary>
    public static class RNG
    {
        /// <summary>
        /// A new System.Random seeded from the global random, for code that takes an rng; it
        /// follows the game's seed like the other rolls here.
        /// </summary>
        public static System.Random SystemRNG => new System.Random(Int());

        /// <summary>
        /// A non-negative value, used as a seed.
        /// </summary>
        public static int Int() => Int(0, int.MaxValue);

        /// <summary>
        /// min inclusive, max exclusive; an empty range (max &lt;= min) gives min.
        /// </summary>
        public static int Int(int min, int max) => Random.Range(min, max);

        /// <summary>
        /// A value from 0 to 1, both ends included.
        /// </summary>
        public static float Float() => Float(0f, 1f);

        public static float Float(float min, float max) => Random.Range(min, max);

        /// <summary>
        /// True with the given chance (0 to 1); a chance of 0 or less never rolls.
        /// </summary>
        public static bool Roll(float chance) => Random.Range(0f, 1f) < chance;

        public static bool Bool() => Roll(0.5f);

        /// <summary>
        /// baseIterations plus the whole part of chance, plus one more when the fraction rolls.
        /// Example: 1 with a chance of 1.25 gives 2, or 3 one time in four.
        /// </summary>
        public static int RollIterations(int baseIterations, float chance)
        {
            return baseIterations + (int)chance + (Roll(chance % 1f) ? 1 : 0);
        }
    }
}
