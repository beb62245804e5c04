// Stand-in for UnityEngine's physics: box and character colliders, raycasts, character moves, trigger messages and layers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Oriented box in world space (centre, unit axes, half extents) with its world-aligned bounds.
    struct Box
    {
        public Vector3 center, axisX, axisY, axisZ, half, min, max;

        public Box(Vector3 center, Quaternion rotation, Vector3 half)
        {
            this.center = center;
            axisX = rotation * Vector3.right; axisY = rotation * Vector3.up; axisZ = rotation * Vector3.forward;
            this.half = half;
            var extent = new Vector3(
                Math.Abs(axisX.x) * half.x + Math.Abs(axisY.x) * half.y + Math.Abs(axisZ.x) * half.z,
                Math.Abs(axisX.y) * half.x + Math.Abs(axisY.y) * half.y + Math.Abs(axisZ.y) * half.z,
                Math.Abs(axisX.z) * half.x + Math.Abs(axisY.z) * half.y + Math.Abs(axisZ.z) * half.z);
            min = center - extent;
            max = center + extent;
        }

        public Box Moved(Vector3 offset) { var b = this; b.center += offset; b.min += offset; b.max += offset; return b; }

        public bool BoundsOverlap(Box o) =>
            min.x < o.max.x && o.min.x < max.x && min.y < o.max.y && o.min.y < max.y && min.z < o.max.z && o.min.z < max.z;

        // Cheap test of the ray against the world-aligned bounds, up to maxDistance.
        public bool BoundsHit(Vector3 origin, Vector3 direction, float maxDistance)
        {
            float near = 0f, far = maxDistance;
            for (int i = 0; i < 3; i++)
            {
                float o = i == 0 ? origin.x : i == 1 ? origin.y : origin.z, d = i == 0 ? direction.x : i == 1 ? direction.y : direction.z;
                float lo = i == 0 ? min.x : i == 1 ? min.y : min.z, hi = i == 0 ? max.x : i == 1 ? max.y : max.z;
                if (Math.Abs(d) < 1e-9f) { if (o < lo || o > hi) return false; continue; }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > near) near = t1;
                if (t2 < far) far = t2;
                if (near > far) return false;
            }
            return true;
        }

        Vector3 Axis(int i) => i == 0 ? axisX : i == 1 ? axisY : axisZ;
        float Half(int i) => i == 0 ? half.x : i == 1 ? half.y : half.z;

        float Radius(Vector3 direction) =>
            Math.Abs(Vector3.Dot(axisX, direction)) * half.x + Math.Abs(Vector3.Dot(axisY, direction)) * half.y + Math.Abs(Vector3.Dot(axisZ, direction)) * half.z;

        // Separating axis test; touching or overlapping by less than skin does not count.
        public bool Overlaps(Box o, float skin)
        {
            if (!BoundsOverlap(o)) return false;
            var d = o.center - center;
            for (int i = 0; i < 15; i++)
            {
                Vector3 axis = i < 3 ? Axis(i) : i < 6 ? o.Axis(i - 3) : Vector3.Cross(Axis((i - 6) / 3), o.Axis((i - 6) % 3));
                float length = axis.magnitude;
                if (length < 1e-6f) continue;
                axis /= length;
                if (Math.Abs(Vector3.Dot(d, axis)) >= Radius(axis) + o.Radius(axis) - skin) return false;
            }
            return true;
        }

        // Slab test; a ray starting inside the box does not hit it.
        public bool Raycast(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            distance = 0; normal = Vector3.zero;
            var offset = origin - center;
            for (int i = 0; i < 3; i++)
            {
                Vector3 axis = Axis(i);
                float o = Vector3.Dot(offset, axis), d = Vector3.Dot(direction, axis), h = Half(i);
                if (Math.Abs(d) < 1e-9f)
                {
                    if (Math.Abs(o) > h) return false;
                    continue;
                }
                float t1 = (-h - o) / d, t2 = (h - o) / d;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > near) { near = t1; normal = d > 0 ? -axis : axis; }
                if (t2 < far) far = t2;
                if (near > far) return false;
            }
            if (near < 0) return false;
            distance = near;
            return true;
        }
    }

    /// <summary>
    /// Unity also names CollidedSides (1) and CollidedAbove (2); only CollidedBelow is given here.
    /// </summary>
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4, CollidedBelow = 4 }

    public class Collider : Component
    {
        static int nextId;
        internal readonly int id = ++nextId;
        public bool enabled = true;
        public bool isTrigger;
        Box box;
        int boxStamp = -1;

        internal bool Live => !destroyed && enabled && gameObject.activeInHierarchy;
        internal void ShapeChanged() => boxStamp = -1;

        internal ref readonly Box WorldBox()
        {
            int stamp = transform.WorldStamp();
            if (stamp != boxStamp) { box = ComputeBox(); boxStamp = stamp; }
            return ref box;
        }

        internal virtual Box ComputeBox() => new Box(transform.position, Quaternion.identity, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 sizeValue = Vector3.one, centerValue;
        public Vector3 size { get => sizeValue; set { sizeValue = value; ShapeChanged(); } }
        public Vector3 center { get => centerValue; set { centerValue = value; ShapeChanged(); } }

        internal override Box ComputeBox()
        {
            var s = transform.lossyScale;
            var half = new Vector3(Math.Abs(sizeValue.x * s.x), Math.Abs(sizeValue.y * s.y), Math.Abs(sizeValue.z * s.z)) / 2f;
            return new Box(transform.TransformPoint(centerValue), transform.rotation, half);
        }
    }

    /// <summary>
    /// Empty here, so nothing falls or is pushed; it only makes its object's colliders count as
    /// bodies in UpdateTriggers, whereas Unity simulates a Rigidbody.
    /// </summary>
    public class Rigidbody : Component { }

    // Upright capsule, handled as its bounding box, moved with collide-and-slide and step-up.
    public class CharacterController : Collider
    {
        /// <summary>
        /// Fixed gap used in every overlap test; Unity's controller instead has a settable
        /// skinWidth, 0.08 by default, which this stub lacks.
        /// </summary>
        const float Skin = 1e-4f;
        [SerializeField] float heightValue = 2f, radiusValue = 0.5f;
        [SerializeField] Vector3 centerValue;
        public float stepOffset = 0.3f;
        public Vector3 velocity { get; private set; }
        public bool isGrounded { get; private set; }
        public float height { get => heightValue; set { heightValue = value; ShapeChanged(); } }
        public float radius { get => radiusValue; set { radiusValue = value; ShapeChanged(); } }
        public Vector3 center { get => centerValue; set { centerValue = value; ShapeChanged(); } }

        internal override Box ComputeBox()
        {
            var s = transform.lossyScale;
            float r = radiusValue * Math.Max(Math.Abs(s.x), Math.Abs(s.z)), h = heightValue * Math.Abs(s.y);
            return new Box(transform.TransformPoint(centerValue), Quaternion.identity, new Vector3(r, Math.Max(h / 2f, r), r));
        }

        readonly List<Box> blockers = new List<Box>();
        Box start;

        bool Free(Vector3 offset)
        {
            var moved = start.Moved(offset);
            foreach (var b in blockers) if (moved.Overlaps(b, Skin)) return false;
            return true;
        }

        // Largest part of the step that can be taken from offset without overlapping.
        Vector3 Contact(Vector3 offset, Vector3 step)
        {
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 12; i++) { float mid = (lo + hi) / 2f; if (Free(offset + step * mid)) lo = mid; else hi = mid; }
            return step * lo;
        }

        // Lowest lift, at most stepOffset, that frees the target.
        bool TryStepUp(Vector3 offset, Vector3 target, out Vector3 raised)
        {
            raised = target;
            var lift = new Vector3(0, stepOffset, 0);
            if (stepOffset <= 0 || !Free(offset + lift) || !Free(target + lift)) return false;
            float lo = 0f, hi = stepOffset;
            for (int i = 0; i < 12; i++) { float mid = (lo + hi) / 2f; if (Free(target + new Vector3(0, mid, 0))) hi = mid; else lo = mid; }
            raised = target + new Vector3(0, hi, 0);
            return true;
        }

        public CollisionFlags Move(Vector3 motion)
        {
            // Returns None silently, where Unity logs an error for Move called on an inactive
            // controller.
            if (!enabled || !gameObject.activeInHierarchy) return CollisionFlags.None;
            var origin = transform.position;
            start = WorldBox();
            var reach = new Vector3(Math.Abs(motion.x), Math.Abs(motion.y) + stepOffset + Math.Abs(motion.x) + Math.Abs(motion.z), Math.Abs(motion.z));
            var sweep = new Box(start.center, Quaternion.identity, start.half + reach + Vector3.one * 0.01f);
            blockers.Clear();
            foreach (var c in Physics.colliders)
            {
                if (c.isTrigger) continue;
                ref readonly var b = ref c.WorldBox();
                if (b.BoundsOverlap(sweep) && c.Live && !c.transform.IsChildOf(transform)) blockers.Add(b);
            }
            var offset = Vector3.zero;
            var flags = CollisionFlags.None;
            // Already overlapping: lift out if a step allows, else ignore those colliders so the move can get out.
            if (!Free(offset))
            {
                if (TryStepUp(offset, offset, out var lifted)) offset = lifted;
                else blockers.RemoveAll(b => start.Overlaps(b, Skin));
            }

            var horizontal = new Vector3(motion.x, 0, motion.z);
            int steps = Math.Clamp((int)Math.Ceiling(horizontal.magnitude / Math.Max(start.half.x, 0.05f)), 1, 1000);
            var piece = horizontal / steps;
            for (int i = 0; i < steps && horizontal.sqrMagnitude > 0; i++)
            {
                if (Free(offset + piece)) { offset += piece; continue; }
                if (TryStepUp(offset, offset + piece, out var raised)) { offset = raised; continue; }
                flags |= CollisionFlags.Sides;
                // Slide: each axis goes as far as it can on its own.
                var before = offset;
                var alongX = new Vector3(piece.x, 0, 0);
                var alongZ = new Vector3(0, 0, piece.z);
                if (piece.x != 0) offset += Free(offset + alongX) ? alongX : Contact(offset, alongX);
                if (piece.z != 0) offset += Free(offset + alongZ) ? alongZ : Contact(offset, alongZ);
                if (offset == before) break;
            }

            if (motion.y != 0)
            {
                var vertical = new Vector3(0, motion.y, 0);
                steps = Math.Clamp((int)Math.Ceiling(Math.Abs(motion.y) / Math.Max(start.half.y, 0.05f)), 1, 1000);
                piece = vertical / steps;
                for (int i = 0; i < steps; i++)
                {
                    if (Free(offset + piece)) { offset += piece; continue; }
                    offset += Contact(offset, piece);
                    flags |= motion.y < 0 ? CollisionFlags.Below : CollisionFlags.Above;
                    break;
                }
            }

            transform.position = origin + offset;
            velocity = offset / Time.deltaTime;
            isGrounded = (flags & CollisionFlags.Below) != 0;
            return flags;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Rigidbody rigidbody => collider is null ? null : collider.GetComponentInParent<Rigidbody>();

        // The transform of the hit collider's rigidbody if it has one, else of the collider.
        public Transform transform
        {
            get
            {
                if (collider is null) return null;
                var body = rigidbody;
                return body is null ? collider.transform : body.transform;
            }
        }
    }

    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };
        int mask;

        public static implicit operator int(LayerMask layerMask) => layerMask.mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { mask = intVal };

        public static void SetLayerName(int layer, string name) => names[layer] = name;
        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);

        public static int GetMask(params string[] layerNames)
        {
            int result = 0;
            foreach (var n in layerNames) { int layer = NameToLayer(n); if (layer >= 0) result |= 1 << layer; }
            return result;
        }
    }

    public static class Physics
    {
        public const int AllLayers = -1;
        public const int DefaultRaycastLayers = ~(1 << 2);
        internal static readonly List<Collider> colliders = new List<Collider>();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        // Nearest enabled collider (triggers included) on an active object in the mask.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            var dir = direction.normalized;
            if (dir.sqrMagnitude == 0) return false;
            bool found = false;
            float best = maxDistance;
            foreach (var c in colliders)
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                ref readonly var box = ref c.WorldBox();
                if (!box.BoundsHit(origin, dir, best) || !c.Live) continue;
                if (box.Raycast(origin, dir, out float distance, out Vector3 normal) && distance <= best)
                {
                    best = distance;
                    found = true;
                    hitInfo = new RaycastHit { point = origin + dir * distance, normal = normal, distance = distance, collider = c };
                }
            }
            return found;
        }

        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        // Enter/exit between trigger colliders and the colliders of objects that have a CharacterController or Rigidbody.
        internal static void UpdateTriggers()
        {
            var bodies = new List<Collider>();
            var triggers = new List<Collider>();
            foreach (var c in colliders)
            {
                // A collider joins the trigger pass once its object's scripts have started, as in
                // Unity, where the physics step after an Instantiate comes after the new Start calls.
                if (!c.Live || c.gameObject.components.Exists(x => x is MonoBehaviour mb && mb.awoken && !mb.started && mb.enabled)) continue;
                if (c.isTrigger) triggers.Add(c);
                // Only a controller or Rigidbody on the collider's own object counts; in Unity a
                // Rigidbody on a parent also carries its child colliders into trigger events.
                if (c.GetComponent<CharacterController>() is not null || c.GetComponent<Rigidbody>() is not null) bodies.Add(c);
            }
            var now = new HashSet<(Collider, Collider)>();
            foreach (var t in triggers)
            {
                var tb = t.WorldBox();
                // Pairs are found by world-aligned bounds only, so rotated boxes can fire where
                // their shapes do not touch, whereas Unity tests the actual shapes.
                foreach (var b in bodies)
                    if (b != t && !t.transform.IsChildOf(b.transform) && tb.BoundsOverlap(b.WorldBox()))
                        now.Add(t.id < b.id ? (t, b) : (b, t));
            }
            var before = touching;
            touching = now;
            foreach (var pair in now) if (!before.Contains(pair)) Notify(pair, true);
            foreach (var pair in before) if (!now.Contains(pair) && pair.Item1.Live && pair.Item2.Live) Notify(pair, false);
        }

        // Both objects' scripts get the message with the other collider (disabled scripts too, as in Unity).
        static void Notify((Collider, Collider) pair, bool enter)
        {
            var (a, b) = pair;
            foreach (var (self, other) in new[] { (a, b), (b, a) })
            {
                if (!self.Live || !other.Live) return;
                foreach (var c in self.gameObject.components.ToArray())
                    if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
                        PlayerLoop.Send(enter ? mb.triggerEnter : mb.triggerExit, other);
            }
        }
    }
}
