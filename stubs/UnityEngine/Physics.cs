// Stand-in for Unity's physics, kept small: rigid bodies integrated each 0.02 s step, colliders as
// world boxes or spheres, trigger and collision messages, push-out from solid colliders, and the
// ray and sphere queries the game makes. Unity itself cannot run here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Each step advances every body on an active object, then tests each pair of active, enabled
    /// colliders of matching kind (2D or not) on different bodies. It pushes solid pairs apart and
    /// sends Enter, Stay or Exit messages by comparing the step's pairs with the last step's.
    /// Queries test the same axis-aligned boxes and spheres.
    /// </summary>
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum ForceMode2D { Force, Impulse }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePosition = 3, FreezeRotation = 4, FreezeAll = 7 }

    /// <summary>What the 3D and 2D bodies share: forces summed over a step, motion in x/y/z and spin about z.</summary>
    public abstract class Body : Component
    {
        public float mass = 1, drag, angularDrag = 0.05f;
        public bool isKinematic;
        internal Vector3 vel, force;
        internal float spin, torque;
        internal abstract Vector3 Gravity { get; }
        internal abstract bool Frozen(int axis);
        internal abstract bool FrozenRotation { get; }

        internal void Integrate(float dt)
        {
            if (isKinematic) { force = Vector3.zero; torque = 0; return; }
            vel += (Gravity + force / mass) * dt;
            vel *= Mathf.Clamp01(1 - drag * dt);
            for (int i = 0; i < 3; i++) if (Frozen(i)) vel[i] = 0;
            spin = FrozenRotation ? 0 : (spin + torque / mass * dt) * Mathf.Clamp01(1 - angularDrag * dt);
            transform.position += vel * dt;
            if (spin != 0) transform.rotation = Quaternion.Euler(0, 0, spin * Mathf.Rad2Deg * dt) * transform.rotation;
            force = Vector3.zero;
            torque = 0;
        }

        internal void Push(Vector3 f, Vector3 at)
        {
            force += f;
            torque += Vector3.Cross(at - transform.position, f).z;
        }
    }

    public class Rigidbody : Body
    {
        public bool useGravity = true;
        public RigidbodyConstraints constraints;
        public Vector3 velocity { get => vel; set => vel = value; }
        /// <summary>
        /// Only the z spin is kept, so unlike in Unity a 3D body turns only about z, and AddTorque
        /// and AddForceAtPosition give it no spin about x or y.
        /// </summary>
        public Vector3 angularVelocity { get => new Vector3(0, 0, spin); set => spin = value.z; }
        internal override Vector3 Gravity => useGravity ? Physics.gravity : Vector3.zero;
        internal override bool Frozen(int axis) => (constraints & (RigidbodyConstraints)(2 << axis)) != 0;
        internal override bool FrozenRotation => (constraints & RigidbodyConstraints.FreezeRotationZ) != 0;

        public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
        {
            if (mode == ForceMode.Impulse) vel += f / mass;
            else if (mode == ForceMode.VelocityChange) vel += f;
            else force += mode == ForceMode.Acceleration ? f * mass : f;
        }
        public void AddForceAtPosition(Vector3 f, Vector3 position) => Push(f, position);
        public void AddTorque(Vector3 t) => torque += t.z;
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 d = transform.position - explosionPosition;
            float dist = d.magnitude;
            // Unlike Unity, where a zero radius applies full force at any distance, a zero radius
            // here returns for any body off the centre.
            if (dist > explosionRadius) return;
            force += (dist < 1e-4f ? Vector3.up : d / dist) * explosionForce * (1 - dist / explosionRadius);
        }
    }

    public class Rigidbody2D : Body
    {
        public float gravityScale = 1;
        public RigidbodyConstraints2D constraints;
        public Vector2 velocity { get => vel; set => vel = value; }
        public float angularVelocity { get => spin * Mathf.Rad2Deg; set => spin = value * Mathf.Deg2Rad; }
        /// <summary>
        /// Reads the 3D Physics.gravity, so changing it also moves 2D bodies, while Unity keeps a
        /// separate Physics2D.gravity.
        /// </summary>
        internal override Vector3 Gravity => Physics.gravity * gravityScale;
        internal override bool Frozen(int axis) => axis == 2 || (constraints & (RigidbodyConstraints2D)(1 << axis)) != 0;
        internal override bool FrozenRotation => (constraints & RigidbodyConstraints2D.FreezeRotation) != 0;
        public void AddForce(Vector2 f) => force += (Vector3)f;
        public void AddForceAtPosition(Vector2 f, Vector2 position) => Push(f, position);
        public void AddTorque(float t) => torque += t;
    }

    /// <summary>A collider's world shape: a box, or a sphere when radius is set.</summary>
    internal struct Shape
    {
        public Vector3 center, half;
        public float radius;
        public bool sphere;
        public Bounds Box => sphere ? new Bounds(center, Vector3.one * radius * 2) : new Bounds(center, half * 2);
    }

    public abstract class Collider : Component
    {
        public bool enabled = true, isTrigger;
        internal abstract Shape World { get; }
        internal virtual bool Flat => false;
        public Body body => GetComponentInParent<Body>();
        public Rigidbody attachedRigidbody => body as Rigidbody;
        public Bounds bounds => World.Box;
        internal Vector3 Scale => transform.lossyScale;
        internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        /// <summary>
        /// The box stays aligned with the world axes and ignores the transform's rotation, while
        /// Unity's box collider turns with the object.
        /// </summary>
        internal override Shape World => new Shape { center = transform.TransformPoint(center), half = Abs(Vector3.Scale(Scale, size)) / 2 };
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Shape World
        {
            get { var s = Abs(Scale); return new Shape { center = transform.TransformPoint(center), radius = radius * Math.Max(s.x, Math.Max(s.y, s.z)), sphere = true }; }
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2;
        public int direction = 1;
        /// <summary>
        /// Stands in for the capsule with its bounding box, so its rounded ends collide as square
        /// corners, unlike Unity.
        /// </summary>
        internal override Shape World
        {
            get
            {
                var size = Vector3.one * radius * 2;
                size[direction] = Math.Max(height, radius * 2);
                return new Shape { center = transform.TransformPoint(center), half = Abs(Vector3.Scale(Scale, size)) / 2 };
            }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        internal override Shape World
        {
            get
            {
                // Collides as the box around the mesh's bounds, or as a unit box when no mesh is
                // set, not with the mesh's triangles as in Unity.
                var b = sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
                return new Shape { center = transform.TransformPoint(b.center), half = Abs(Vector3.Scale(Scale, b.size)) / 2 };
            }
        }
    }

    public abstract class Collider2D : Collider { internal override bool Flat => true; }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 offset, size = Vector2.one;
        internal override Shape World
        {
            get
            {
                var h = Abs(Vector3.Scale(Scale, new Vector3(size.x, size.y, 0))) / 2;
                h.z = 1e6f;
                return new Shape { center = transform.TransformPoint(offset), half = h };
            }
        }
    }

    public class Collision
    {
        public Collider collider;
        public Vector3 relativeVelocity;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.body != null ? collider.body.transform : collider.transform;
        public Rigidbody rigidbody => collider.attachedRigidbody;
    }

    /// <summary>A 2D contact; the game reads none of its members.</summary>
    public class Collision2D { }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider?.transform;
        public Rigidbody rigidbody => collider?.attachedRigidbody;
    }

    public struct RaycastHit2D
    {
        public Vector2 point;
        public float distance;
        public Collider2D collider;
        public Transform transform => collider?.transform;
        public static implicit operator bool(RaycastHit2D h) => h.collider != null;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        public const int AllLayers = -1;
        /// <summary>Every layer but Ignore Raycast, the rays' default as in Unity.</summary>
        public const int DefaultRaycastLayers = ~4;
        internal static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        internal static List<Collider> Active() =>
            Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider>())
                .Where(c => c.enabled && !c.destroyed).ToList();

        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            foreach (var b in Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Body>()).ToList())
                b.Integrate(dt);

            var cols = Active();
            var bodies = cols.ToDictionary(c => c, c => c.body);
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    Body ba = bodies[a], bb = bodies[b];
                    // Only pairs sharing one body or having none are skipped, so a kinematic body
                    // touching a static collider still gets collision messages; Unity sends them
                    // only when a non-kinematic rigidbody is involved.
                    if (a.Flat != b.Flat || ba == bb || (ba == null && bb == null)) continue;
                    if (!Overlap(a.World, b.World, out Vector3 push)) continue;
                    now.Add((a, b));
                    if (!a.isTrigger && !b.isTrigger) Separate(ba, bb, push);
                }
            foreach (var pair in now)
                Send(pair, contacts.Contains(pair) ? "Stay" : "Enter");
            // A pair whose collider went away or was switched off ends without a message.
            foreach (var pair in contacts.Where(p => !now.Contains(p)).ToList())
                if (Alive(pair.Item1) && Alive(pair.Item2)) Send(pair, "Exit");
            contacts = now;
        }

        static bool Alive(Collider c) => c && c.enabled && c.gameObject.activeInHierarchy;

        /// <summary>Moves the dynamic body (or both, half each) out along the push that separates a from b.</summary>
        static void Separate(Body ba, Body bb, Vector3 push)
        {
            bool ma = ba != null && !ba.isKinematic, mb = bb != null && !bb.isKinematic;
            if (!ma && !mb) return;
            float share = ma && mb ? 0.5f : 1;
            var n = push.normalized;
            if (ma) { ba.transform.position += push * share; if (Vector3.Dot(ba.vel, n) < 0) ba.vel -= n * Vector3.Dot(ba.vel, n); }
            if (mb) { bb.transform.position -= push * share; if (Vector3.Dot(bb.vel, n) > 0) bb.vel -= n * Vector3.Dot(bb.vel, n); }
        }

        static void Send((Collider a, Collider b) pair, string phase)
        {
            bool trigger = pair.a.isTrigger || pair.b.isTrigger;
            string msg = (trigger ? "OnTrigger" : "OnCollision") + phase + (pair.a.Flat ? "2D" : "");
            Deliver(pair.a, pair.b, msg, trigger);
            Deliver(pair.b, pair.a, msg, trigger);
        }

        static void Deliver(Collider self, Collider other, string msg, bool trigger)
        {
            object arg = trigger ? other : self.Flat ? new Collision2D() : (object)new Collision
            {
                collider = other,
                relativeVelocity = (other.body?.vel ?? Vector3.zero) - (self.body?.vel ?? Vector3.zero)
            };
            var targets = new List<GameObject> { self.gameObject };
            var body = self.body;
            if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
            foreach (var go in targets) go.SendMessage(msg, arg);
        }

        /// <summary>True if they overlap; push is the shortest move of a out of b.</summary>
        internal static bool Overlap(Shape a, Shape b, out Vector3 push)
        {
            push = Vector3.zero;
            if (a.sphere && b.sphere)
            {
                Vector3 d = a.center - b.center;
                float dist = d.magnitude, r = a.radius + b.radius;
                if (dist >= r) return false;
                push = (dist < 1e-5f ? Vector3.up : d / dist) * (r - dist);
                return true;
            }
            if (a.sphere || b.sphere)
            {
                Shape s = a.sphere ? a : b, box = a.sphere ? b : a;
                Vector3 min = box.center - box.half, max = box.center + box.half;
                var closest = new Vector3(Mathf.Clamp(s.center.x, min.x, max.x), Mathf.Clamp(s.center.y, min.y, max.y), Mathf.Clamp(s.center.z, min.z, max.z));
                Vector3 d = s.center - closest;
                float dist = d.magnitude;
                if (dist >= s.radius) return false;
                Vector3 outOfBox;
                if (dist > 1e-5f) outOfBox = d / dist * (s.radius - dist);
                else
                {
                    float up = max.y - s.center.y + s.radius;
                    outOfBox = Vector3.up * up;
                }
                push = a.sphere ? outOfBox : -outOfBox;
                return true;
            }
            Vector3 delta = a.center - b.center, overlap = a.half + b.half - Collider.Abs(delta);
            if (overlap.x <= 0 || overlap.y <= 0 || overlap.z <= 0) return false;
            int axis = overlap.x < overlap.y ? (overlap.x < overlap.z ? 0 : 2) : (overlap.y < overlap.z ? 1 : 2);
            push[axis] = overlap[axis] * (delta[axis] < 0 ? -1 : 1);
            return true;
        }

        static bool Hit(Shape s, Vector3 origin, Vector3 dir, out float t)
        {
            t = 0;
            if (s.sphere)
            {
                Vector3 m = origin - s.center;
                float bq = Vector3.Dot(m, dir), c = Vector3.Dot(m, m) - s.radius * s.radius;
                if (c > 0 && bq > 0) return false;
                float disc = bq * bq - c;
                if (disc < 0) return false;
                // A ray that starts inside a sphere or box hits it at distance zero, whereas
                // Unity's 3D raycasts do not report colliders that contain their origin.
                t = Math.Max(0, -bq - Mathf.Sqrt(disc));
                return true;
            }
            float tmin = 0, tmax = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float lo = s.center[i] - s.half[i], hi = s.center[i] + s.half[i];
                if (Math.Abs(dir[i]) < 1e-8f) { if (origin[i] < lo || origin[i] > hi) return false; continue; }
                float t1 = (lo - origin[i]) / dir[i], t2 = (hi - origin[i]) / dir[i];
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
                if (tmin > tmax) return false;
            }
            t = tmin;
            return true;
        }

        internal static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, bool flat)
        {
            var dir = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (var c in Active())
                if (c.Flat == flat && (layerMask & (1 << c.gameObject.layer)) != 0 && Hit(c.World, origin, dir, out float t) && t <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = t, point = origin + dir * t, normal = -dir });
            return hits.OrderBy(h => h.distance).ToList();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = Cast(ray.origin, ray.direction, maxDistance, layerMask, false);
            hitInfo = hits.FirstOrDefault();
            return hits.Count > 0;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Cast(origin, direction, maxDistance, layerMask, false).ToArray();

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            var probe = new Shape { center = position, radius = radius, sphere = true };
            return Active().Where(c => !c.Flat && (layerMask & (1 << c.gameObject.layer)) != 0 && Overlap(probe, c.World, out _)).ToArray();
        }
    }

    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = Physics.DefaultRaycastLayers)
        {
            var h = Physics.Cast(new Vector3(origin.x, origin.y, 0), direction, distance, layerMask, true).FirstOrDefault();
            return new RaycastHit2D { collider = h.collider as Collider2D, point = h.point, distance = h.distance };
        }
    }
}
