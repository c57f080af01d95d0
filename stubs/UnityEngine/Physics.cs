// Stand-in for UnityEngine physics (headless engine): colliders with bounds, rigidbodies, casts, trigger and collision messages.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Headless;

namespace UnityEngine
{
    public struct LayerMask
    {
        /// <summary>
        /// Only the built-in layers are known, so NameToLayer gives -1 for a user layer name that
        /// Unity would find in the project's settings.
        /// </summary>
        static readonly string[] _names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public int value { get; set; }
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        public static int NameToLayer(string name) => Array.IndexOf(_names, name);
        public static int GetMask(params string[] names) => names.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | (1 << l));
    }

    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Transform transform => collider?.transform;
        public Rigidbody rigidbody => collider?.attachedRigidbody;
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Collider thisCollider { get; internal set; }
        public Collider otherCollider { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider?.gameObject;
        public Transform transform => collider?.transform;
        public Rigidbody rigidbody => collider?.attachedRigidbody;
        public Vector3 relativeVelocity { get; internal set; }
        public ContactPoint[] contacts { get; internal set; } = new ContactPoint[0];
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => gameObject == null ? null : gameObject.GetComponentInParent<Rigidbody>();
        /// <summary>World axis-aligned box around the collider; a collider without an object has empty bounds.</summary>
        public Bounds bounds => gameObject == null ? default : LocalBounds();
        internal virtual Bounds LocalBounds() => new Bounds(transform.position, Abs(transform.lossyScale));
        internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
        internal static Bounds BoxBounds(Transform t, Vector3 center, Vector3 size)
        {
            var ext = Vector3.Scale(Abs(t.lossyScale), size) * 0.5f;
            var rot = t.rotation;
            var ax = Abs(rot * new Vector3(ext.x, 0, 0)) + Abs(rot * new Vector3(0, ext.y, 0)) + Abs(rot * new Vector3(0, 0, ext.z));
            return new Bounds(t.TransformPoint(center), ax * 2f);
        }
        public virtual Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);
        internal bool Live => !_destroyed && enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds LocalBounds() => BoxBounds(transform, center, size);
    }

    public sealed class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        float WorldRadius { get { var s = Abs(transform.lossyScale); return radius * Math.Max(s.x, Math.Max(s.y, s.z)); } }
        internal override Bounds LocalBounds() => new Bounds(transform.TransformPoint(center), Vector3.one * (2 * WorldRadius));
        public override Vector3 ClosestPoint(Vector3 position)
        {
            var c = transform.TransformPoint(center); var d = position - c;
            return d.magnitude <= WorldRadius ? position : c + d.normalized * WorldRadius;
        }
    }

    public sealed class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        internal override Bounds LocalBounds()
        {
            var size = new Vector3(radius * 2, radius * 2, radius * 2);
            size[direction] = Math.Max(height, radius * 2);
            return BoxBounds(transform, center, size);
        }
    }

    /// <summary>
    /// No mesh is used here: the bounds are a box the size of the transform's scale at its
    /// position, ignoring rotation, whereas Unity bounds the assigned mesh.
    /// </summary>
    public sealed class MeshCollider : Collider
    {
        public bool convex { get; set; }
    }

    public sealed class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public float mass { get; set; } = 1f;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        /// <summary>
        /// The body moves at once, like setting position, whereas Unity moves it during the next
        /// physics step.
        /// </summary>
        public void MovePosition(Vector3 p) => transform.position = p;
        /// <summary>
        /// Velocity changes at once here, whereas Unity applies the force in the next physics step,
        /// so reading velocity right after this call differs.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            float dt = Time.fixedDeltaTime;
            switch (mode)
            {
                case ForceMode.Force: velocity += force * (dt / mass); break;
                case ForceMode.Acceleration: velocity += force * dt; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = -1;
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        public static bool queriesHitTriggers { get; set; } = true;

        static readonly HashSet<(Collider a, Collider b)> _contacts = new HashSet<(Collider, Collider)>();

        static List<Collider> Colliders(int mask) => Engine.Live().Where(g => g.activeInHierarchy && (mask & (1 << g.layer)) != 0)
            .SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled).ToList();

        /// <summary>
        /// Bodies move by gravity and velocity only, with no drag, rotation or collision response,
        /// so solid colliders pass through each other instead of being pushed apart as in Unity.
        /// </summary>
        internal static void Step(float dt)
        {
            foreach (var rb in Engine.Live().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Rigidbody>()).ToList())
            {
                if (rb.isKinematic) continue;
                if (rb.useGravity) rb.velocity += gravity * dt;
                if (rb.velocity.sqrMagnitude > 0) rb.transform.position += rb.velocity * dt;
            }

            var all = Colliders(AllLayers);
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    var a = all[i]; var b = all[j];
                    if (a.attachedRigidbody != null && a.attachedRigidbody == b.attachedRigidbody) continue;
                    // Contacts come from overlapping bounds alone, so two colliders with no
                    // Rigidbody still get Enter, Stay and Exit messages, which Unity sends only
                    // when at least one of them has a Rigidbody.
                    if (a.bounds.Intersects(b.bounds)) now.Add(Key(a, b));
                }
            foreach (var p in now) Notify(p, _contacts.Contains(p) ? "Stay" : "Enter");
            foreach (var p in _contacts.ToList()) if (!now.Contains(p) && p.a.Live && p.b.Live) Notify(p, "Exit");
            _contacts.Clear();
            _contacts.UnionWith(now);
        }

        static (Collider, Collider) Key(Collider a, Collider b) => a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);

        static void Notify((Collider a, Collider b) p, string phase)
        {
            bool trigger = p.a.isTrigger || p.b.isTrigger;
            Deliver(p.a, p.b, trigger, phase);
            Deliver(p.b, p.a, trigger, phase);
        }

        static void Deliver(Collider self, Collider other, bool trigger, string phase)
        {
            if (!self.Live) return;
            object arg = trigger ? (object)other : new Collision
            {
                collider = other,
                relativeVelocity = (other.attachedRigidbody?.velocity ?? Vector3.zero) - (self.attachedRigidbody?.velocity ?? Vector3.zero),
                contacts = new[] { new ContactPoint { point = other.ClosestPoint(self.bounds.center), normal = (self.bounds.center - other.bounds.center).normalized, thisCollider = self, otherCollider = other } },
            };
            string name = (trigger ? "OnTrigger" : "OnCollision") + phase;
            Engine.Send(self.gameObject, name, arg);
            var rbGo = self.attachedRigidbody?.gameObject;
            if (rbGo != null && rbGo != self.gameObject) Engine.Send(rbGo, name, arg);
        }

        static bool HitsTriggers(QueryTriggerInteraction q) => q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);

        static bool Cast(Vector3 origin, Vector3 direction, float inflate, out RaycastHit hit, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            hit = default;
            var ray = new Ray(origin, direction);
            float best = maxDistance;
            bool found = false;
            foreach (var c in Colliders(layerMask))
            {
                if (c.isTrigger && !HitsTriggers(q)) continue;
                // Casts test the world bounding box, so a sphere or capsule is hit at its box
                // corners and faces, not at its surface as in Unity.
                var b = c.bounds;
                if (inflate > 0) b.Expand(inflate * 2);
                if (b.Contains(origin)) continue;
                if (!b.IntersectRay(ray, out float d) || d > best) continue;
                best = d; found = true;
                var point = ray.GetPoint(d);
                hit = new RaycastHit { collider = c, distance = d, point = point, normal = FaceNormal(b, point) };
            }
            return found;
        }

        static Vector3 FaceNormal(Bounds b, Vector3 p)
        {
            var local = p - b.center; var e = b.extents; int axis = 0; float bestRatio = -1;
            for (int i = 0; i < 3; i++) { float r = e[i] > 0 ? Math.Abs(local[i]) / e[i] : 0; if (r > bestRatio) { bestRatio = r; axis = i; } }
            var n = Vector3.zero; n[axis] = Math.Sign(local[axis]) == 0 ? 1 : Math.Sign(local[axis]);
            return n;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(origin, direction, 0, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(origin, direction, 0, out _, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(ray.origin, ray.direction, 0, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        /// <summary>Sweeps the capsule's two end spheres against collider bounds grown by the radius.</summary>
        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            bool h1 = Cast(point1, direction, radius, out var a, maxDistance, layerMask, queryTriggerInteraction);
            bool h2 = Cast(point2, direction, radius, out var b, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = h1 && (!h2 || a.distance <= b.distance) ? a : b;
            return h1 || h2;
        }

        /// <summary>
        /// Overlap is tested against each collider's bounds, not its shape as in Unity.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Colliders(layerMask).Where(c => (!c.isTrigger || HitsTriggers(queryTriggerInteraction)) && (c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius).ToArray();
    }
}
