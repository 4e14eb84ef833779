/*
 * Shared, read-only vector values for grid code: cell-center offsets, sentinel "none" markers,
 * common zero and one vectors, and neighbour direction tables for square and hex grids.
 */
using UnityEngine;

namespace Rendania
{
    public static class Constants
    {
        /// <summary>
        /// Adds half a cell to reach a cell's center from its corner.
        /// </summary>
        public static readonly Vector2 FieldCenter = new Vector2(.5f, .5f);
        /// <summary>
        /// Negated center offset, mapping a center back to its cell corner.
        /// </summary>
        public static readonly Vector2 MinusFieldCenter = new Vector2(-.5f, -.5f);
        /// <summary>
        /// Same offset on the XZ plane, leaving height at zero.
        /// </summary>
        public static readonly Vector3 V3MinusFieldCenter = new Vector3(-.5f, 0, -.5f);
        public static readonly Vector2 Vector2Zero = new Vector2(0, 0);
        /// <summary>
        /// Sentinel built from the type's minimum value, used to mark that no position is set.
        /// </summary>
        public static readonly Vector2 Vector2None = new Vector2(float.MinValue, float.MinValue);
        public static readonly Vector2Int Vector2IntNone = new Vector2Int(int.MinValue, int.MinValue);
        public static readonly Vector3 Vector3None = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        public static readonly Vector3Int Vector3IntNone = new Vector3Int(int.MinValue, int.MinValue, int.MinValue);
        public static readonly Vector3Int Vector3IntZero = new Vector3Int(0, 0, 0);
        public static readonly Vector3 Vector3Zero = new Vector3(0, 0, 0);
        public static readonly Vector3 Vector3One = new Vector3(1, 1, 1);

        public static readonly Vector2Int Vector2IntZero = new Vector2Int(0, 0);
        public static readonly Vector2Int Vector2IntOne = new Vector2Int(1, 1);
        /// <summary>
        /// Up is positive y, so Down, Left and Right follow from the signs.
        /// </summary>
        public static readonly Vector2Int Vector2IntUp = new Vector2Int(0, 1);
        public static readonly Vector2Int Vector2IntDown = new Vector2Int(0, -1);
        public static readonly Vector2Int Vector2IntLeft = new Vector2Int(-1, 0);
        public static readonly Vector2Int Vector2IntRight = new Vector2Int(1, 0);
        public static readonly Vector2Int Vector2IntUpLeft = new Vector2Int(-1, 1);
        public static readonly Vector2Int Vector2IntUpRight = new Vector2Int(1, 1);
        public static readonly Vector2Int Vector2IntDownLeft = new Vector2Int(-1, -1);
        public static readonly Vector2Int Vector2IntDownRight = new Vector2Int(1, -1);
        
        /// <summary>
        /// Four orthogonal neighbour offsets in the order up, down, left, right.
        /// </summary>
        public static readonly Vector2Int[] Directions = {
            Vector2IntUp, Vector2IntDown, Vector2IntLeft, Vector2IntRight
        };
        
        /// <summary>
        /// Alternates orthogonal and diagonal offsets, so the even indices give the same four
        /// entries as Directions and in the same order.
        /// </summary>
        public static readonly Vector2Int[] DirectionsWithDiagonal = {
            Vector2IntUp, Vector2IntUpRight, Vector2IntDown,Vector2IntDownRight, Vector2IntLeft,
            Vector2IntDownLeft, Vector2IntRight, Vector2IntUpLeft
        };

        // For hex grids
        public static readonly Vector3Int[] CubicDirections = {
            new Vector3Int(0, -1, 1), // S
            new Vector3Int(1, -1, 0), // SE
            new Vector3Int(1, 0, -1), // NE
            new Vector3Int(0, 1, -1), // N
            new Vector3Int(-1, 1, 0), // NW
            new Vector3Int(-1, 0, 1) // SW
        };
    }
}
