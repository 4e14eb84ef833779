/*
 * Footprint contract for a placeable object: size, allowed terrain, and which fields it blocks at
 * a rotation given in quarter turns.
 */
using Rendania.Model;
using UnityEngine;

namespace Rendania.Buildings
{
	public interface IMapObjectModel
	{
		public int Width { get; }
		public int Height { get; }
		public FieldType[] AllowedTerrains { get; }

		//rotationAngle in degrees / 90
		public bool BlocksField(int x, int y, int rotation);
		public Vector2Int TransformField(int x, int y, int rotation);
	}
}
