/*
 * Hex-grid math for the world map. It converts between cubic coordinates (x + y + z = 0), axial
 * pairs and world positions, measures hex distance, and rounds fractional coordinates to the
 * nearest hex. Axial pairs store cubic x and z, and world positions are scaled by HexSize.
 */
using UnityEngine;

namespace Rendania.WorldMap
{
    public static class WorldMapUtils
    {
        public const float HexSize = 0.62f;
        /// <summary>
        /// 0.8660254 is Mathf.Sqrt(3) / 2, so HexInnerSize ≈ 0.537. HexHalfSize is 0.31 and
        /// HexInnerHalfSize ≈ 0.268.
        /// </summary>
        public const float HexInnerSize = HexSize * 0.8660254f;
        public const float HexHalfSize = HexSize / 2f;
        public const float HexInnerHalfSize = HexInnerSize / 2f;


        public static Vector2Int CubicToAxial(this Vector3Int cubic)
        {
            var x = cubic.x;
            var z = cubic.z;
            return new Vector2Int(x, z);
        }

        public static Vector2 CubicToAxial(this Vector3 cubic)
        {
            var x = cubic.x;
            var z = cubic.z;
            return new Vector2(x, z);
        }

        public static Vector3Int AxialToCubic(this Vector2Int axial)
        {
            var x = axial.x;
            var z = axial.y;
            // y is derived so that the three components sum to zero; for example, axial (2, -1)
            // becomes cubic (2, -1, -1).
            var y = -x - z;
            return new Vector3Int(x, y, z);
        }

        public static Vector3 AxialToCubic(this Vector2 axial)
        {
            var x = axial.x;
            var z = axial.y;
            var y = -x - z;
            return new Vector3(x, y, z);
        }

        public static Vector3 CubicToWorld(this Vector3Int cubic)
        {
            return AxialToWorld(cubic.CubicToAxial());
        }

        public static Vector2 AxialToWorld(this Vector2Int axial)
        {
            // Example: axial (1, 0) gives x = 0.62 × 1.5 = 0.93 and y = 0.62 × 0.866 ≈ 0.537.
            var x = HexSize * (3f / 2 * axial.x);
            var y = HexSize * (Mathf.Sqrt(3) / 2 * axial.x + Mathf.Sqrt(3) * axial.y);
            return new Vector2(x, y);
        }

        public static Vector3Int WorldToCubic(this Vector2 world)
        {
            // This is the inverse of AxialToWorld before rounding: world (0.93, 0.537) gives q = 1
            // and r ≈ 0, so cubic (1, -1, 0).
            var q = 2f / 3f * world.x / HexSize;
            var r = (-1f / 3f * world.x + Sqrt(3) / 3 * world.y) / HexSize;
            return CubicRound(new Vector2(q, r).AxialToCubic());
        }

        public static int CubicDistanceTo(this Vector3Int from, Vector3Int to)
        {
            // Hex distance is the largest absolute component difference; for example, (2, -1, -1)
            // is 2 from the center.
            return Mathf.Max(Abs(from.x - to.x), Mathf.Max(Abs(from.y - to.y), Abs(from.z - to.z)));
        }

        public static int CubicDistanceToCenter(this Vector3Int from)
        {
            return CubicDistanceTo(from, Vector3Int.zero);
        }

        /// <summary>
        /// Rounding each component separately can break x + y + z = 0, so the component with the
        /// largest rounding error is recomputed from the other two. Example: (0.4, 0.4, -0.8)
        /// rounds to (0, 0, -1). Because xDiff equals yDiff, the y branch runs and gives (0, 1,
        /// -1).
        /// </summary>
        private static Vector3Int CubicRound(Vector3 cube)
        {
            var rx = RoundToInt(cube.x);
            var ry = RoundToInt(cube.y);
            var rz = RoundToInt(cube.z);
            var xDiff = Abs(rx - cube.x);
            var yDiff = Abs(ry - cube.y);
            var zDiff = Abs(rz - cube.z);

            if (xDiff > yDiff && xDiff > zDiff)
            {
                rx = -ry - rz;
            }
            else if (yDiff > zDiff)
            {
                ry = -rx - rz;
            }
            else
            {
                rz = -rx - ry;
            }

            return new Vector3Int(rx, ry, rz);
        }

        private static Vector3Int AxialRound(Vector2 hex)
        {
            return CubicRound(hex.AxialToCubic());
        }

        private static float Abs(float f) => Mathf.Abs(f);
        private static int Abs(int i) => Mathf.Abs(i);
        private static int RoundToInt(float f) => Mathf.RoundToInt(f);
        private static float Sqrt(float f) => Mathf.Sqrt(f);
    }
}
