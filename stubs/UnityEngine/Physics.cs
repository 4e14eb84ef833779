// Stand-in for the engine (UnityEngine): colliders as holders, and ray casts computed against the box colliders
// that the scene holds. Nothing is simulated.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        internal virtual Bounds WorldBounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds WorldBounds
        {
            get
            {
                var s = Vector3.Scale(size, transform.lossyScale);
                // The box stays aligned to the world axes and ignores rotation, unlike Unity,
                // where a box collider turns with its transform.
                return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public static class Physics
    {
        /// <summary>
        /// This stub does nothing here, unlike Unity, which pushes pending transform changes to the
        /// physics scene. Raycast here reads transforms directly.
        /// </summary>
        public static void SyncTransforms() { }

        // the nearest enabled collider on the layers of layerMask that the ray meets within maxDistance
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            var hits = Object.FindObjectsOfType<Collider>()
                .Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0)
                .Where(c => !c.isTrigger || queryTriggerInteraction != QueryTriggerInteraction.Ignore)
                .Select(c => (c, hit: c.WorldBounds.IntersectRay(ray, out var d), d))
                .Where(x => x.hit && x.d <= maxDistance)
                .OrderBy(x => x.d).ToArray();
            hitInfo = hits.Length == 0 ? default : new RaycastHit { m_Collider = hits[0].c, point = ray.GetPoint(hits[0].d), distance = hits[0].d };
            return hits.Length > 0;
        }
    }

    // ---- 2D (only the types that callbacks name) ----
    public class Collider2D : Component
    {
        public bool enabled { get; set; } = true;
    }
    public class Collision { }
    public class Collision2D { }
    public class Joint2D : Component { }
}
