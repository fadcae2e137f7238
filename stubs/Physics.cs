// Stand-in for the Unity engine (UnityEngine 2D physics: bodies, box colliders, contacts, queries).
// Not the engine's physics: axis-aligned boxes, gravity and push-out, as Host.cs steps them.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 linearVelocity;
        public float angularVelocity;
        public float gravityScale = 1f;
        public float mass = 1f;
        public bool isKinematic;

        public Vector2 position { get => transform.position; set => transform.position = value; }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
            linearVelocity += force / mass * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);

        /// <summary>
        /// Unity moves the body to the target during the next physics step. This stub sets the
        /// transform position at once.
        /// </summary>
        public void MovePosition(Vector2 target) => position = target;
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        internal abstract Vector2 Extent { get; }
        /// <summary>
        /// Unity scales the box by the transform's scale and turns it with its rotation. These
        /// bounds use size and offset alone, so localScale and rotation never change a collider
        /// here.
        /// </summary>
        internal Vector2 Center => (Vector2)transform.position + offset;
        internal Vector2 Min => Center - Extent / 2f;
        internal Vector2 Max => Center + Extent / 2f;
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = new(1f, 1f);
        internal override Vector2 Extent => size;
    }

    /// <summary>Treated as its bounding box.</summary>
    public sealed class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = new(0.5f, 1f);
        internal override Vector2 Extent => size;
    }

    public struct ContactPoint2D
    {
        public Vector2 normal;
    }

    public sealed class Collision2D
    {
        public GameObject gameObject { get; internal set; }
        public ContactPoint2D[] contacts { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public struct LayerMask
    {
        static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", "Player" };

        int mask;

        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int value) => new() { mask = value };

        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(n => System.Array.IndexOf(layers, n)).Where(i => i >= 0).Aggregate(0, (m, i) => m | 1 << i);
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new(0f, -9.81f);

        /// <summary>
        /// Here -1, the default of every query below, takes all layers, Ignore Raycast included.
        /// Unity's default for these queries, DefaultRaycastLayers, leaves that layer out.
        /// </summary>
        static IEnumerable<Collider2D> Queryable(int layerMask) =>
            Host.Live<Collider2D>().Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0);

        /// <summary>The nearest box the ray meets within distance; a box holding the origin is met at 0.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask = -1) =>
            RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();

        /// <summary>Every box the ray meets within distance, nearest first.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask = -1)
        {
            Vector2 d = direction.normalized;
            var hits = new List<(float at, Collider2D collider)>();
            foreach (Collider2D c in Queryable(layerMask))
            {
                float enter = 0f, leave = float.MaxValue;
                bool met = true;
                for (int axis = 0; axis < 2 && met; axis++)
                {
                    float o = axis == 0 ? origin.x : origin.y, di = axis == 0 ? d.x : d.y;
                    float lo = axis == 0 ? c.Min.x : c.Min.y, hi = axis == 0 ? c.Max.x : c.Max.y;
                    if (Mathf.Abs(di) < 1e-8f) { met = o >= lo && o <= hi; continue; }
                    float a = (lo - o) / di, b = (hi - o) / di;
                    enter = Mathf.Max(enter, Mathf.Min(a, b));
                    leave = Mathf.Min(leave, Mathf.Max(a, b));
                }
                if (met && enter <= leave && enter <= distance) hits.Add((enter, c));
            }
            return hits.OrderBy(h => h.at).Select(h => new RaycastHit2D { collider = h.collider }).ToArray();
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -1) =>
            Queryable(layerMask).Where(c =>
            {
                var closest = new Vector2(Mathf.Clamp(point.x, c.Min.x, c.Max.x), Mathf.Clamp(point.y, c.Min.y, c.Max.y));
                return Vector2.Distance(point, closest) <= radius;
            }).ToArray();
    }
}
