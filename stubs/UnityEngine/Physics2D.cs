// Stand-in for the Unity engine: 2D colliders and Physics2D ray and point queries in world space.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public class Collider2D : Behaviour {
        internal virtual Vector2[] LocalPoints() { return new Vector2[0]; }

        internal Vector2[] WorldPoints() {
            Transform t = transform;
            return LocalPoints().Select(p => (Vector2)t.TransformPoint(p)).ToArray();
        }

        internal static bool Inside(Vector2[] poly, Vector2 p) {
            bool inside = false;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++) {
                Vector2 a = poly[i], b = poly[j];
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
            }
            if (inside) return true;
            // points on an edge count as inside
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++) {
                Vector2 a = poly[i], b = poly[j], ab = b - a;
                float len = ab.sqrMagnitude;
                float t = len == 0 ? 0 : Mathf.Clamp01(Vector2.Dot(p - a, ab) / len);
                if ((a + ab * t - p).sqrMagnitude < 1e-10f) return true;
            }
            return false;
        }
    }

    public sealed class BoxCollider2D : Collider2D {
        Vector2 m_Size = Vector2.one, m_Offset;

        public Vector2 size { get { return m_Size; } set { m_Size = value; } }
        public Vector2 center { get { return m_Offset; } set { m_Offset = value; } }

        internal override Vector2[] LocalPoints() {
            Vector2 h = m_Size * 0.5f;
            return new[] { m_Offset + new Vector2(-h.x, -h.y), m_Offset + new Vector2(h.x, -h.y), m_Offset + new Vector2(h.x, h.y), m_Offset + new Vector2(-h.x, h.y) };
        }
    }

    public sealed class PolygonCollider2D : Collider2D {
        Vector2[] m_Points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        public Vector2[] points { get { return (Vector2[])m_Points.Clone(); } set { m_Points = (Vector2[])value.Clone(); } }

        internal override Vector2[] LocalPoints() { return m_Points; }
    }

    public struct RaycastHit2D {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public float fraction { get; internal set; }
    }

    public static class Physics2D {
        public const int DefaultRaycastLayers = -5;

        static IEnumerable<Collider2D> Colliders(int layerMask) {
            return Host.components.OfType<Collider2D>().Where(c => c.enabled && c.Live && ((1 << c.gameObject.layer) & layerMask) != 0);
        }

        /// <summary>
        /// Unlike Unity, this takes no minDepth or maxDepth arguments and has no trigger filtering,
        /// so every enabled collider on a layer in the mask is tested.
        /// </summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            bool pointTest = direction.sqrMagnitude < 1e-12f;
            Vector2 dir = direction.normalized;
            foreach (Collider2D c in Colliders(layerMask).ToArray()) {
                Vector2[] poly = c.WorldPoints();
                if (Collider2D.Inside(poly, origin)) {
                    hits.Add(new RaycastHit2D { collider = c, point = origin, normal = -dir, distance = 0 });
                    continue;
                }
                if (pointTest) continue;
                float best = float.PositiveInfinity;
                Vector2 normal = Vector2.zero;
                for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++) {
                    Vector2 a = poly[j], e = poly[i] - a;
                    float den = dir.x * e.y - dir.y * e.x;
                    if (Mathf.Abs(den) < 1e-12f) continue;
                    Vector2 d = a - origin;
                    float t = (d.x * e.y - d.y * e.x) / den, u = (d.x * dir.y - d.y * dir.x) / den;
                    if (t >= 0 && u >= 0 && u <= 1 && t < best) {
                        best = t;
                        normal = new Vector2(e.y, -e.x).normalized;
                        if (Vector2.Dot(normal, dir) > 0) normal = -normal;
                    }
                }
                if (best <= distance && !float.IsInfinity(best))
                    hits.Add(new RaycastHit2D { collider = c, point = origin + dir * best, normal = normal, distance = best, fraction = float.IsInfinity(distance) ? 0 : best / distance });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
    }
}
