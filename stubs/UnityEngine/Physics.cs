// Stand-in for the Unity engine, written from the game's calls: bodies and colliders, with no simulation.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float mass { get; set; } = 1;
        public float gravityScale { get; set; } = 1;

        public void AddForce(Vector2 force) => AddForce(force, ForceMode2D.Force);

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            // Velocity changes at once, with Force counted as one 1/60 s step; Unity applies the
            // force during its next physics step, which is 0.02 s by default.
            float scale = mode == ForceMode2D.Impulse ? 1 / mass : 1 / (mass * 60f);
            velocity = new Vector2(velocity.x + force.x * scale, velocity.y + force.y * scale);
        }
    }

    public class Collider2D : Behaviour { }

    /// <summary>A collider box (a host part): its size about the object's position, scaled by its localScale.</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        /// <summary>The first active box collider on the mask's layers that the segment from start to end crosses.</summary>
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask)
        {
            // This returns the first box in scene order, not the hit nearest start as Unity does.
            foreach (var g in PlayerLoop.AllObjects().Where(o => o.activeInHierarchy && (layerMask & (1 << o.layer)) != 0))
                foreach (var box in g.components.OfType<BoxCollider2D>().Where(b => b.enabled))
                {
                    Vector3 p = g.transform.position, s = g.transform.localScale;
                    float hx = Math.Abs(box.size.x * s.x) / 2, hy = Math.Abs(box.size.y * s.y) / 2;
                    if (SegmentHitsBox(start, end, p.x - hx, p.y - hy, p.x + hx, p.y + hy)) return new RaycastHit2D { collider = box };
                }
            return default;
        }

        static bool SegmentHitsBox(Vector2 a, Vector2 b, float minX, float minY, float maxX, float maxY)
        {
            float t0 = 0, t1 = 1;
            float[] d = { b.x - a.x, b.y - a.y }, o = { a.x, a.y }, lo = { minX, minY }, hi = { maxX, maxY };
            for (int i = 0; i < 2; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float ta = (lo[i] - o[i]) / d[i], tb = (hi[i] - o[i]) / d[i];
                t0 = Math.Max(t0, Math.Min(ta, tb));
                t1 = Math.Min(t1, Math.Max(ta, tb));
                if (t0 > t1) return false;
            }
            return true;
        }
    }
}
