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
        public static State state
        {
            get => s_State;
            set
            {
                s_Rng = new System.Random(value.seed);
                for (int i = 0; i < value.draws; i++) s_Rng.NextDouble();
                s_State = value;
            }
        }

        static double Next()
        {
            s_State.draws++;
            return s_Rng.NextDouble();
        }

        public static float value => (float)Next();
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)Next() * (maxInclusive - minInclusive);
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive) return minInclusive;
            return minInclusive + (int)Math.Floor(Next() * ((long)maxExclusive - minInclusive));
        }
        public static Vector2 insideUnitCircle
        {
            get
            {
                var a = value * 2f * Mathf.PI;
                var r = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r);
            }
        }
        public static Vector3 onUnitSphere
        {
            get
            {
                var z = value * 2f - 1f;
                var a = value * 2f * Mathf.PI;
                var r = Mathf.Sqrt(1f - z * z);
                return new Vector3(r * Mathf.Cos(a), r * Mathf.Sin(a), z);
            }
        }
        public static Quaternion rotation => Quaternion.Euler(value * 360f, value * 360f, value * 360f);
    }
}
