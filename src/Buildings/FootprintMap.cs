/*
 * Stores a building footprint as a row-major grid of field types and reads it under one of four
 * quarter-turn rotations. Odd rotations swap the width and the height. GetIndexFor maps rotated
 * coordinates to the stored index, and GetFieldFor maps an index back to rotated coordinates.
 */
using System;
using Rendania.Model;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Buildings {
[Serializable]
public class FootprintMap {

    public int width;
    public int height;
    public FieldType[] fields;

    public FieldType Get(Vector2Int pos, int rotation) => Get(pos.x, pos.y, rotation);
    public FieldType Get(int x, int y, int rotation) {
        // The bounds check runs only when assertion debug mode is on. Otherwise a position out of
        // range throws from the array access.
        if (DebugModes.Assertions) {
            Assert.IsTrue(fields.HasIndex(GetIndexFor(x, y, rotation)),
                $"Can't find index for [{x},{y}] and rotation {rotation}");
        }
        return fields[GetIndexFor(x, y, rotation)];
    }

    public Vector2Int TransformField(int x, int y, int rotation)
        => GetFieldFor(GetIndexFor(x, y, rotation), rotation);

    //0 1 2 3 4 5 
    //6 7 8 9 0 1 
    int GetIndexFor(int x, int y, int r) {
        if (r % 4 == 0) { return GetWidth(r) * y + x; }
        // For a stored map 3 wide and 2 high, rotation 1 gives a grid 2 wide and 3 high. Rotated
        // (0,0) then reads stored index (2-1-0)*3+0 = 3, the first cell of the second row.
        if (r % 4 == 1) { return (GetWidth(r) - 1 - x) * GetHeight(r) + y; }
        if (r % 4 == 2) { return (GetHeight(r) - 1 - y) * GetWidth(r) + (GetWidth(r) - 1 - x); }
        return x * GetHeight(r) + (GetHeight(r) - 1 - y);
    }
    Vector2Int GetFieldFor(int index, int r) {
        if (r % 4 == 0) { return new Vector2Int(index % GetWidth(r), (index / GetWidth(r)) % GetHeight(r)); }
        if (r % 4 == 1) { return new Vector2Int(GetWidth(r) - index / GetHeight(r) - 1, index % GetHeight(r)); }
        if (r % 4 == 2) { return new Vector2Int(GetWidth(r) - index % GetWidth(r) - 1, GetHeight(r) - 1 - index / GetWidth(r)); }
        return new Vector2Int(index / GetHeight(r), GetHeight(r) - 1 - index % GetHeight(r));
    }

    int GetWidth(int rotation) => rotation % 2 != 0 ? height : width;
    int GetHeight(int rotation) => rotation % 2 != 0 ? width : height;
}
}
