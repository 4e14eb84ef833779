/*
 * A fixed-size 2D grid of T stored in one flat array, read and written by integer coordinates.
 * Bounds are checked only as assertions when DebugModes.Assertions is on.
 */
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Controller.Generator
{
    public class Map<T>
    {
        public int height;
        public int width;

        // All objects on map, indexed by object position= x * height + y
        public T[] objects;

        /// <summary>
        /// Leaves width, height and objects unset, so they must be filled before Get or Set is
        /// used.
        /// </summary>
        public Map() { }

        public Map(int width, int height)
        {
            this.width = width;
            this.height = height;
            objects = new T[width * height];
        }

        public T Get(Vector2Int pos)
        {
            return Get(pos.x, pos.y);
        }

        public T Get(int x, int y)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(InBounds(x, y), $" X: {x} Y: {y}");
            }

            // Cells are stored column by column: for height 3, (2,1) maps to 3*2+1 = 7. Without
            // the assertion, an out-of-range y can land in the next column, so (0,3) reads cell 3,
            // which is (1,0).
            return objects[height * x + y];
        }

        public void Set(int x, int y, T obj)
        {
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(InBounds(x, y), $" X: {x} Y: {y}");
            }

            objects[height * x + y] = obj;
        }

        public bool InBounds(Vector2Int pos)
        {
            return InBounds(pos.x, pos.y);
        }

        public bool InBounds(int x, int y)
        {
            return x >= 0 && y >= 0 && x < width && y < height;
        }
    }
}
