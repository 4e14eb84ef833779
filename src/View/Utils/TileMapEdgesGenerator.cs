/*
 * Picks the sprite-sheet cell and rotation for one map tile from which of its eight neighbours
 * hold tiles. GetDataFor asks the caller's hasTileCheck predicate about the cell, returns the
 * fixed Empty entry when it has no tile, and otherwise builds a TileDir mask with GetDirection,
 * looks it up in the static dirs table and shifts the result by sheetOffset. The class has no
 * instance fields, so one instance can serve any number of maps and calls in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rendania.View.Utils
{
    public class TileMapEdgesGenerator
    {
        /// <summary>
        /// Bits name the eight neighbours of a cell row by row, top row first and left to right, so
        /// any neighbour set is a value from 0 to 255; None means an isolated tile.
        /// </summary>
        [Flags]
        public enum TileDir
        {
            None = 0,
            UpLeft = 1,
            Up = 2,
            UpRight = 4,
            Left = 8,
            Right = 16,
            DownLeft = 32,
            Down = 64,
            DownRight = 128,
        }

        /// <summary>
        /// x and y locate the image in the sheet (0–4 and 0–3 in the table before any offset);
        /// rotation runs 0–3 in the table and this class only stores it.
        /// </summary>
        public struct TileTextureData
        {
            public int x;
            public int y;
            public int rotation;

            public TileTextureData(int x, int y, int rotation)
            {
                this.x = x;
                this.y = y;
                this.rotation = rotation;
            }

            /// <summary>
            /// Mutates this value in place, so a caller sees the shift only on the copy it called
            /// this on.
            /// </summary>
            public void Offset(int x, int y)
            {
                this.x += x;
                this.y += y;
            }
        }


        /// <summary>
        /// Returned for a cell with no tile, without applying sheetOffset, so it points at (0,3)
        /// whatever sheet region the caller uses.
        /// </summary>
        private static readonly TileTextureData Empty = new TileTextureData(0, 3, 0);
        /// <summary>
        /// Has 47 entries, one for every mask GetDirection can build: the 16 combinations of the
        /// four sides, each expanded with the corners whose two flanking sides are present.
        /// Example: Up|Down (2+64 = 66) maps to cell (3,2) with rotation 0.
        /// </summary>
        private static readonly Dictionary<TileDir, TileTextureData> dirs = new()
            {
                { TileDir.None, new TileTextureData(4, 0, 0) },
                { TileDir.UpLeft | TileDir.Up | TileDir.UpRight | TileDir.Left | TileDir.Right | TileDir.DownLeft | TileDir.Down | TileDir.DownRight,
                    new TileTextureData(4, 2, 0) },
                { TileDir.Up, new TileTextureData(0, 2, 2) },
                { TileDir.Left, new TileTextureData(0, 2, 1) },
                { TileDir.Up | TileDir.Left, new TileTextureData(1, 0, 2) },
                { TileDir.UpLeft | TileDir.Up | TileDir.Left, new TileTextureData(1, 2, 2) },
                { TileDir.Right, new TileTextureData(0, 2, 3) },
                { TileDir.Up | TileDir.Right, new TileTextureData(1, 0, 3) },
                { TileDir.Up | TileDir.UpRight | TileDir.Right, new TileTextureData(1, 2, 3) },
                { TileDir.Left | TileDir.Right, new TileTextureData(3, 2, 1) },
                { TileDir.Up | TileDir.Left | TileDir.Right, new TileTextureData(2, 0, 3) },
                { TileDir.UpLeft | TileDir.Up | TileDir.Left | TileDir.Right, new TileTextureData(0, 0, 3) },
                { TileDir.Up | TileDir.UpRight | TileDir.Left | TileDir.Right, new TileTextureData(3, 0, 3) },
                { TileDir.UpLeft | TileDir.Up | TileDir.UpRight | TileDir.Left | TileDir.Right, new TileTextureData(2, 2, 3) },
                { TileDir.Down, new TileTextureData(0, 2, 0) },
                { TileDir.Up | TileDir.Down, new TileTextureData(3, 2, 0) },
                { TileDir.Left | TileDir.Down, new TileTextureData(1, 0, 1) },
                { TileDir.Up | TileDir.Left | TileDir.Down, new TileTextureData(2, 0, 2) },
                { TileDir.UpLeft | TileDir.Up | TileDir.Left | TileDir.Down, new TileTextureData(3, 0, 2) },
                { TileDir.Right | TileDir.Down, new TileTextureData(1, 0, 0) },
                { TileDir.Up | TileDir.Right | TileDir.Down, new TileTextureData(2, 0, 0) },
                { TileDir.Up | TileDir.UpRight | TileDir.Right | TileDir.Down, new TileTextureData(0, 0, 0) },
                { TileDir.Left | TileDir.Right | TileDir.Down, new TileTextureData(2, 0, 1) },
                { TileDir.Up | TileDir.Left | TileDir.Right | TileDir.Down, new TileTextureData(4, 1, 0) },
                { TileDir.UpLeft | TileDir.Up | TileDir.Left | TileDir.Right | TileDir.Down | TileDir.DownRight,
                    new TileTextureData(2, 1, 1) },
                { TileDir.Up | TileDir.UpRight | TileDir.Left | TileDir.Right | TileDir.Down, new TileTextureData(3, 1, 2) },
                { TileDir.Left | TileDir.DownLeft | TileDir.Down, new TileTextureData(1, 2, 1) },
                { TileDir.Up | TileDir.Left | TileDir.DownLeft | TileDir.Down, new TileTextureData(0, 0, 2) },
                { TileDir.UpLeft | TileDir.Up | TileDir.Left | TileDir.DownLeft | TileDir.Down,
                    new TileTextureData(2, 2, 2) },
                { TileDir.Left | TileDir.Right | TileDir.DownLeft | TileDir.Down, new TileTextureData(3, 0, 1) },
                { TileDir.Up | TileDir.UpRight | TileDir.Left | TileDir.Right | TileDir.DownLeft | TileDir.Down,
                    new TileTextureData(2, 1, 0) },
                { TileDir.UpLeft | TileDir.Up | TileDir.Left | TileDir.Right | TileDir.DownLeft | TileDir.Down,
                    new TileTextureData(1, 1, 1) },
                { TileDir.UpLeft | TileDir.Up | TileDir.UpRight | TileDir.Left | TileDir.Right | TileDir.DownLeft | TileDir.Down,
                    new TileTextureData(0, 1, 2) },
                { TileDir.Right | TileDir.Down | TileDir.DownRight, new TileTextureData(1, 2, 0) },
                { TileDir.Up | TileDir.Right | TileDir.Down | TileDir.DownRight, new TileTextureData(3, 0, 0) },
                { TileDir.Up | TileDir.UpRight | TileDir.Right | TileDir.Down | TileDir.DownRight, new TileTextureData(2, 2, 0) },
                { TileDir.Left | TileDir.Right | TileDir.Down | TileDir.DownRight, new TileTextureData(0, 0, 1) },
                { TileDir.Up | TileDir.Left | TileDir.Right | TileDir.Down | TileDir.DownRight, new TileTextureData(3, 1, 3) },
                { TileDir.Up | TileDir.UpRight | TileDir.Left | TileDir.Right | TileDir.Down | TileDir.DownRight, new TileTextureData(1, 1, 3) },
                { TileDir.UpLeft | TileDir.Up | TileDir.UpRight | TileDir.Left | TileDir.Right | TileDir.Down | TileDir.DownRight, new TileTextureData(0, 1, 3) },
                { TileDir.Left | TileDir.Right | TileDir.DownLeft | TileDir.Down | TileDir.DownRight, new TileTextureData(2, 2, 1) },
                { TileDir.Up | TileDir.Left | TileDir.Right | TileDir.DownLeft | TileDir.Down | TileDir.DownRight, new TileTextureData(1, 1, 0) },
                { TileDir.UpLeft | TileDir.Up | TileDir.Left | TileDir.Right | TileDir.DownLeft | TileDir.Down | TileDir.DownRight, new TileTextureData(0, 1, 1) },
                { TileDir.Up | TileDir.UpRight | TileDir.Left | TileDir.Right | TileDir.DownLeft | TileDir.Down | TileDir.DownRight, new TileTextureData(0, 1, 0) },
                { TileDir.Up | TileDir.Left | TileDir.Right | TileDir.DownLeft | TileDir.Down, new TileTextureData(3, 1, 0) },
                { TileDir.UpLeft | TileDir.Up | TileDir.Left | TileDir.Right | TileDir.Down, new TileTextureData(3, 1, 1) },
                { TileDir.UpLeft | TileDir.Up | TileDir.UpRight | TileDir.Left | TileDir.Right | TileDir.Down, new TileTextureData(1, 1, 2) },
            };

        public struct TileDirComparer : IEqualityComparer<TileDir>
        {
            public bool Equals(TileDir x, TileDir y)
            {
                return x == y;
            }

            public int GetHashCode(TileDir obj)
            {
                return (int)obj;
            }
        }

        public TileTextureData GetDataFor(Vector2Int field, Func<int, int, bool> hasTileCheck, Vector2Int sheetOffset)
        {
            return GetDataFor(field.x, field.y, hasTileCheck, sheetOffset);
        }

        /// <summary>
        /// Example: a tile with tiles only above and below gives mask Up|Down, entry (3,2,0), and
        /// with sheetOffset (5,0) the result is (8,2,0). hasTileCheck is called for positions one
        /// step outside the cell in every direction, so at map borders it must answer for
        /// out-of-range coordinates.
        /// </summary>
        public TileTextureData GetDataFor(int x, int y, Func<int, int, bool> hasTileCheck, Vector2Int sheetOffset)
        {
            if (!hasTileCheck(x, y))
            {
                return Empty;
            }

            TileDir dir = GetDirection(x, y, hasTileCheck);

            if (!dirs.ContainsKey(dir))
            {
                Log.Error($"Can't find direction {dir}");
                return dirs.First().Value;
            }

            return AdjustOffset(dirs[dir], sheetOffset);
        }

        /// <summary>
        /// data arrives by value, so Offset changes only this local copy and never the entry stored
        /// in dirs; returning it hands back the shifted copy.
        /// </summary>
        private TileTextureData AdjustOffset(TileTextureData data, Vector2Int sheetOffset)
        {
            data.Offset(sheetOffset.x, sheetOffset.y);
            return data;
        }

        /// <summary>
        /// Each side adds its bit when hasTileCheck reports a tile there. A corner bit is added
        /// only when the diagonal cell and both sides flanking it have tiles, so a lone diagonal
        /// never changes the result. Each bit is added at most once, so summing matches OR-ing the
        /// flags.
        /// </summary>
        private TileDir GetDirection(int x, int y, Func<int, int, bool> hasTileCheck)
        {
            int dir = 0;

            if (hasTileCheck(x, y + 1))
                dir += (int)TileDir.Up;
            if (hasTileCheck(x - 1, y))
                dir += (int)TileDir.Left;
            if (hasTileCheck(x + 1, y))
                dir += (int)TileDir.Right;
            if (hasTileCheck(x, y - 1))
                dir += (int)TileDir.Down;

            // Example: up and up-left filled but left empty gives only Up = 2, mapping to (0,2,2);
            // once left is filled the mask becomes 1+2+8 = 11, mapping to (1,2,2).
            if (hasTileCheck(x - 1, y + 1) && hasTileCheck(x, y + 1) && hasTileCheck(x - 1, y))
                dir += (int)TileDir.UpLeft;
            if (hasTileCheck(x + 1, y + 1) && hasTileCheck(x, y + 1) && hasTileCheck(x + 1, y))
                dir += (int)TileDir.UpRight;
            if (hasTileCheck(x - 1, y - 1) && hasTileCheck(x, y - 1) && hasTileCheck(x - 1, y))
                dir += (int)TileDir.DownLeft;
            if (hasTileCheck(x + 1, y - 1) && hasTileCheck(x, y - 1) && hasTileCheck(x + 1, y))
                dir += (int)TileDir.DownRight;

            return (TileDir)dir;
        }
    }
}
