/*
 * Saved data for a spring, with its footprint rectangle built lazily from position and size and
 * kept out of JSON.
 */
using UnityEngine;

namespace Rendania.MapObjects
{
    public class SpringState
    {
        public int id;
        public Vector2Int position;
        public Vector2Int size;
        public string model;
        public bool isAvailable;
        public int extractor;

        [Newtonsoft.Json.JsonIgnore]
        private RectInt rect;
        [Newtonsoft.Json.JsonIgnore]
        public RectInt Rect
        {
            get
            {
                // Zero width means not yet built; the cached rect does not follow later changes to
                // position or size.
                if (rect.width == 0) rect = new RectInt(position.x, position.y, size.x, size.y);

                return rect;
            }
        }
    }
}
