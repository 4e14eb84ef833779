/*
 * Picks a random point on the border of a map object's rectangular footprint, at ground height (y
 * = 0), for any IMapObject through an extension method.
 */
using UnityEngine;

namespace Rendania.MapObjects
{
    public static class MapObjectsUtils
    {
        public static Vector3 GetRandomPointOnEdge(this IMapObject mo)
        {
            // Each side gets a quarter of the roll: west edge (fixed x), south edge (fixed z),
            // east edge (x + Size.x), then north edge (z + Size.y). Size.y runs along world z.
            var rand = Random.Range(0f, 1f);
            if (rand < .25f) return new Vector3(mo.Position.x, 0, RandomRange(mo.Position.z, mo.Position.z + mo.Size.y));
            if (rand < .5f) return new Vector3(RandomRange(mo.Position.x, mo.Position.x + mo.Size.x), 0, mo.Position.z);
            if (rand < .75f)
                return new Vector3(mo.Position.x + mo.Size.x, 0, RandomRange(mo.Position.z, mo.Position.z + mo.Size.y));

            return new Vector3(RandomRange(mo.Position.x, mo.Position.x + mo.Size.x), 0, mo.Position.z + mo.Size.y);
        }

        /// <summary>
        /// Orders the bounds before calling Random.Range, so a range given high-to-low still
        /// samples the same span.
        /// </summary>
        static float RandomRange(float min, float max)
        {
            if (min > max) return Random.Range(max, min);

            return Random.Range(min, max);
        }
    }
}
