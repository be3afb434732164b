// Stand-in for the Unity engine, not Unity's code: 2D physics is not rebuilt. Bodies keep their values and move
// by their velocity each fixed step; contacts are sent by the host; queries answer from the colliders' boxes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity, gravityScale = 1, mass = 1;
        public bool simulated = true, isKinematic;
        public LayerMask includeLayers;
        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }
        // ForceMode2D.Force, Unity's default: the force acts for one fixed step.
        public void AddForce(Vector2 force) => velocity += force * Time.fixedDeltaTime / mass;
        public bool IsTouchingLayers(int layerMask = Physics2D.AllLayers) => gameObject.GetComponents<Collider2D>().Any(c => c.IsTouchingLayers(layerMask));
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Rigidbody2D attachedRigidbody => gameObject.GetComponentInParent<Rigidbody2D>();
        public abstract Bounds bounds { get; }
        protected float Scale => Math.Max(Math.Abs(transform.lossyScale.x), Math.Abs(transform.lossyScale.y));
        /// <summary>
        /// Tests box overlap at the moment of the call in this stub, unlike Unity, which reports
        /// the contacts found in the last physics step.
        /// </summary>
        public bool IsTouchingLayers(int layerMask = Physics2D.AllLayers)
            => enabled && Physics2D.Colliders(layerMask).Any(c => c.gameObject != gameObject && c.bounds.Intersects(bounds));
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public override Bounds bounds => new Bounds(transform.position, Vector3.Scale(size, new Vector3(Math.Abs(transform.lossyScale.x), Math.Abs(transform.lossyScale.y))));
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        public override Bounds bounds => new Bounds(transform.position, Vector2.one * radius * 2 * Scale);
    }

    public class EdgeCollider2D : Collider2D
    {
        public float edgeRadius;
        public Vector2[] points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };
        public bool SetPoints(List<Vector2> newPoints)
        {
            points = newPoints.ToArray();
            return true;
        }
        public override Bounds bounds
        {
            get
            {
                var world = points.Select(p => (Vector2)transform.TransformPoint(p)).ToArray();
                var b = new Bounds();
                b.SetMinMax(new Vector2(world.Min(p => p.x), world.Min(p => p.y)) - Vector2.one * edgeRadius,
                    new Vector2(world.Max(p => p.x), world.Max(p => p.y)) + Vector2.one * edgeRadius);
                return b;
            }
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; }
        public Vector2 normal { get; }
        public ContactPoint2D(Vector2 point, Vector2 normal) { this.point = point; this.normal = normal; }
    }

    // A contact the host sends with SendMessage, made from the other object.
    public class Collision2D
    {
        public GameObject gameObject { get; }
        public Transform transform => gameObject.transform;
        public Vector2 relativeVelocity { get; }
        public ContactPoint2D[] contacts { get; }
        public Collision2D(GameObject other, Vector2 relativeVelocity = default, params ContactPoint2D[] contacts)
        {
            gameObject = other;
            this.relativeVelocity = relativeVelocity;
            // With no contacts given, the one point is the other object's position with an upward
            // normal, a value this stub makes up, unlike Unity, which reports the points where the
            // shapes touch.
            this.contacts = contacts.Length > 0 ? contacts : new[] { new ContactPoint2D(other.transform.position, Vector2.up) };
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public const int AllLayers = -1, DefaultRaycastLayers = ~(1 << 2);
        internal static IEnumerable<Collider2D> Colliders(int layerMask)
            => Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0);

        // Colliders whose box comes within radius of the point.
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
            => Colliders(layerMask).Where(c =>
            {
                Bounds b = c.bounds;
                var nearest = new Vector2(Mathf.Clamp(point.x, b.min.x, b.max.x), Mathf.Clamp(point.y, b.min.y, b.max.y));
                return Vector2.Distance(nearest, point) <= radius;
            }).ToArray();

        // The nearest collider box the ray enters within distance; a ray starting inside one hits it at once.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Vector2 dir = direction.normalized;
            var best = new RaycastHit2D();
            foreach (var c in Colliders(layerMask))
            {
                Bounds b = c.bounds;
                float enter = 0, exit = distance;
                Vector2 normal = -dir;
                bool miss = false;
                for (int axis = 0; axis < 2 && !miss; axis++)
                {
                    float o = axis == 0 ? origin.x : origin.y, d = axis == 0 ? dir.x : dir.y;
                    float lo = axis == 0 ? b.min.x : b.min.y, hi = axis == 0 ? b.max.x : b.max.y;
                    if (Math.Abs(d) < 1e-9f) { miss = o < lo || o > hi; continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    if (t1 > enter) { enter = t1; normal = axis == 0 ? new Vector2(-Math.Sign(d), 0) : new Vector2(0, -Math.Sign(d)); }
                    exit = Math.Min(exit, t2);
                    miss = enter > exit;
                }
                if (!miss && (best.collider == null || enter < best.distance))
                    best = new RaycastHit2D { collider = c, point = origin + dir * enter, normal = normal, distance = enter };
            }
            return best;
        }
    }

    public class TargetJoint2D : Component
    {
        public Vector2 target;
    }

    public class Grid : Component
    {
        public Vector3 cellSize = new Vector3(1, 1, 0);
        public Vector3Int WorldToCell(Vector3 worldPosition)
        {
            // Offsets by the grid position only in this stub, unlike Unity, where the grid's
            // rotation and scale also change which cell a point falls in.
            Vector3 local = worldPosition - transform.position;
            return new Vector3Int(Cell(local.x, cellSize.x), Cell(local.y, cellSize.y), Cell(local.z, cellSize.z));
        }
        public Vector3 CellToWorld(Vector3Int cell) => transform.position + Vector3.Scale(new Vector3(cell.x, cell.y, cell.z), cellSize);
        static int Cell(float value, float size) => size == 0 ? 0 : Mathf.FloorToInt(value / size);
    }
}
