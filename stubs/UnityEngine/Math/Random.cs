// Stand-in for the engine (UnityEngine): Random, the engine's seeded generator (min inclusive, max exclusive for ints).
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_Rng = new System.Random();

        [Serializable]
        public struct State
        {
            internal int seed;
            internal int draws;
        }
        static State s_State;

        public static void InitState(int seed)
        {
            s_Rng = new System.Random(seed);
            s_State = new State { seed = seed };
        }

        static double Next()
        {
            s_State.draws++;
            return s_Rng.NextDouble();
        }

        /// <summary>
        /// Unity's float Range can return maxInclusive, but here NextDouble stays below 1, so it
        /// never does.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)Next() * (maxInclusive - minInclusive);
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive) return minInclusive;
            return minInclusive + (int)Math.Floor(Next() * ((long)maxExclusive - minInclusive));
        }
    }
}
