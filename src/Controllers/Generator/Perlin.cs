/*
 * Samples Unity's Perlin noise on an integer grid, scaling x and y by separate factors and
 * shifting by a random offset pair; PerlinRule holds such factors and a threshold for subclasses
 * that expose a typed Value.
 */
using UnityEngine;

namespace Rendania.Controllers.Generator
{

	public abstract class PerlinRule<T> {
		[Range(0f, 1f)] public float horizontalDistribution = 0.2f;
		[Range(0f, 1f)] public float verticalDistribution = 0.3f;
		[Range(0f, 1f)] public float generationTreshold = 0.79f;
		public abstract T Value { get; }
	}

	public static class Perlin
	{
		public static float GetPerlin(int x, int y, Vector2 offsets, float horizontalDistribution, float verticalDistribution)
		{
			return Mathf.PerlinNoise(x * horizontalDistribution + offsets.x,
				y * verticalDistribution + offsets.y);
		}

		public static Vector2 GenerateOffsets()
		{
			// Each component is a whole number from 10 to 300000 plus 0.5; for example, a draw of
			// 1234.2 becomes 1234.5.
			return new Vector2(
				Mathf.Round(UnityEngine.Random.Range(10, 300000f)) + 0.5f,
				Mathf.Round(UnityEngine.Random.Range(10, 300000f)) + 0.5f
			);
		}
	}
}
