// The Unity stand-in: simple physics for the game's scripts. Colliders are axis-aligned boxes; rays hit the
// nearest one; each step moves the rigid bodies, pushes them out of the other colliders, still or moving, and
// sends the trigger and collision messages; a character controller stops at solid colliders.
using System.Collections.Generic;
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

    public class Collider : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        public bool isTrigger;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        internal bool Live => !destroyed && m_Enabled && gameObject.activeInHierarchy;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// Here the box neither turns with the transform nor grows with its scale, while Unity's
        /// bounds enclose the box as it is rotated and scaled.
        /// </summary>
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), size);
    }

    public class MeshCollider : Collider
    {
        public bool convex;
        public Mesh sharedMesh;

        public override Bounds bounds
        {
            get
            {
                Mesh m = sharedMesh ?? GetComponent<MeshFilter>()?.sharedMesh;
                Bounds b = m != null ? m.bounds : new Bounds(Vector3.zero, Vector3.one);
                return new Bounds(transform.TransformPoint(b.center), b.size);
            }
        }
    }

    public class CharacterController : Collider
    {
        public Vector3 center = new Vector3(0, 1, 0);
        public float radius = 0.5f;
        public float height = 2;
        public float stepOffset = 0.3f;

        public override Bounds bounds => new Bounds(transform.TransformPoint(center), new Vector3(radius * 2, height, radius * 2));

        /// <summary>Moves along x, then along z, and takes back a move that enters a solid collider it wasn't in,
        /// unless it steps over it: so it stops at a wall and slides along it.</summary>
        internal void Move(Vector3 motion)
        {
            // Only the x and z parts of the motion are used here, while Unity's
            // CharacterController.Move also moves along y and returns collision flags.
            foreach (Vector3 step in new[] { new Vector3(motion.x, 0, 0), new Vector3(0, 0, motion.z) })
            {
                if (step == Vector3.zero) continue;
                Bounds before = bounds;
                transform.position += step;
                Bounds after = bounds;
                foreach (Collider c in Host.Colliders)
                {
                    if (c == this || !c.Live || c.isTrigger || c.transform.IsChildOf(transform)) continue;
                    Bounds b = c.bounds;
                    if (b.max.y > before.min.y + stepOffset && Physics.Overlap(after, b) && !Physics.Overlap(before, b))
                    {
                        transform.position -= step;
                        break;
                    }
                }
            }
        }
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public float drag;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyInterpolation interpolation;

        [System.NonSerialized] public Vector3 velocity;
        [System.NonSerialized] public Vector3 angularVelocity;
        internal Vector3 force, torque;

        public void AddForce(Vector3 f) => AddForce(f, ForceMode.Force);

        public void AddForce(Vector3 f, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: force += f / mass; break;
                case ForceMode.Acceleration: force += f; break;
                case ForceMode.Impulse: velocity += f / mass; break;
                case ForceMode.VelocityChange: velocity += f; break;
            }
        }

        public void AddTorque(Vector3 t) => AddTorque(t, ForceMode.Force);

        public void AddTorque(Vector3 t, ForceMode mode)
        {
            // Torque is divided by mass here, while Unity divides it by the body's inertia tensor.
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) torque += mode == ForceMode.Force ? t / mass : t;
            else angularVelocity += mode == ForceMode.Impulse ? t / mass : t;
        }

        /// <summary>
        /// This does nothing, since bodies never sleep in this stub and there is nothing to wake.
        /// </summary>
        public void WakeUp() { }

        internal bool Moving => !destroyed && !isKinematic && gameObject.activeInHierarchy;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider != null ? collider.transform : null;
    }

    /// <summary>
    /// This carries only the other collider, while Unity's Collision also holds the contact points,
    /// relative velocity and impulse.
    /// </summary>
    public class Collision
    {
        public Collider collider;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Rigidbody rigidbody => collider.attachedRigidbody;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const float Friction = 0.5f;
        /// <summary>The share of the ground's rub that holds back a car rolling on its wheels.</summary>
        public const float Rolling = 0.05f;

        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        static readonly HashSet<(Collider, Collider)> triggers = new HashSet<(Collider, Collider)>();
        static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Cast(ray.origin, ray.direction, 0, out hit, maxDistance, layerMask);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Cast(origin, direction, 0, out hit, maxDistance, layerMask);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Cast(origin, direction, 0, out _, maxDistance, layerMask);

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Cast(origin, direction, radius, out hit, maxDistance, layerMask);

        /// <summary>The nearest collider that a sphere of the radius (0: a ray) meets, not counting one it starts in.</summary>
        static bool Cast(Vector3 origin, Vector3 direction, float radius, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = default(RaycastHit);
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return false;
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in Host.Colliders)
            {
                if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                b.extents += Vector3.one * radius;
                if (b.Contains(origin)) continue;
                if (!Slab(origin, dir, b, out float t, out Vector3 normal) || t > best) continue;
                best = t;
                found = true;
                hit.distance = t;
                hit.normal = normal;
                hit.point = origin + dir * t - normal * radius;
                hit.collider = c;
            }
            return found;
        }

        static bool Slab(Vector3 o, Vector3 d, Bounds b, out float tHit, out Vector3 normal)
        {
            float tMin = 0, tMax = float.MaxValue;
            normal = Vector3.zero;
            tHit = 0;
            Vector3 min = b.min, max = b.max;
            for (int axis = 0; axis < 3; axis++)
            {
                float oa = Get(o, axis), da = Get(d, axis), lo = Get(min, axis), hi = Get(max, axis);
                if (Mathf.Abs(da) < 1e-8f)
                {
                    if (oa < lo || oa > hi) return false;
                    continue;
                }
                float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
                float sign = -1;
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; sign = 1; }
                if (t1 > tMin)
                {
                    tMin = t1;
                    normal = Vector3.zero;
                    Set(ref normal, axis, sign);
                }
                tMax = Mathf.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            tHit = tMin;
            return true;
        }

        static float Get(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;

        static void Set(ref Vector3 v, int axis, float value)
        {
            if (axis == 0) v.x = value;
            else if (axis == 1) v.y = value;
            else v.z = value;
        }

        /// <summary>Moves the bodies, then sorts out their overlaps with the colliders that stand still.</summary>
        internal static void Step(float dt)
        {
            var bodies = Host.Bodies.Where(b => b.Moving).OrderBy(Depth).ToList();
            var targets = new List<(Rigidbody, Vector3, Quaternion)>();
            foreach (Rigidbody b in bodies)
            {
                Vector3 v = b.velocity + b.force * dt + (b.useGravity ? gravity * dt : Vector3.zero);
                Vector3 w = b.angularVelocity + b.torque * dt;
                b.force = b.torque = Vector3.zero;
                b.velocity = v * Mathf.Clamp01(1 - b.drag * dt);
                b.angularVelocity = w * Mathf.Clamp01(1 - b.angularDrag * dt);
                Quaternion turn = Quaternion.AngleAxis(b.angularVelocity.magnitude * dt * Mathf.Rad2Deg, b.angularVelocity);
                targets.Add((b, b.transform.position + b.velocity * dt, turn * b.transform.rotation));
            }
            foreach (var (b, p, r) in targets)
            {
                b.transform.position = p;
                b.transform.rotation = r;
            }

            var others = Host.Colliders.Where(c => c.Live).ToList();
            var seenTriggers = new HashSet<(Collider, Collider)>();
            var seenContacts = new HashSet<(Collider, Collider)>();
            var met = new HashSet<Rigidbody>();
            foreach (Rigidbody b in bodies)
            {
                if (!b.Moving) continue;
                met.Add(b);
                foreach (Collider c in b.GetComponentsInChildren<Collider>())
                {
                    if (!c.Live || c.attachedRigidbody != b) continue;
                    foreach (Collider s in others)
                    {
                        if (!c.Live || !s.Live) continue;
                        Bounds cb = c.bounds, sb = s.bounds;
                        cb.extents += Vector3.one * 0.005f;
                        if (!cb.Intersects(sb)) continue;
                        // A pair of moving bodies meets once; the parts of one rag doll don't meet.
                        Rigidbody o = s.attachedRigidbody;
                        if (o != null && (met.Contains(o) || Joined(o, b))) continue;
                        var pair = (c, s);
                        if (c.isTrigger || s.isTrigger)
                        {
                            seenTriggers.Add(pair);
                            if (triggers.Add(pair))
                            {
                                Send(c.gameObject, b.gameObject, "OnTriggerEnter", s);
                                Send(s.gameObject, o?.gameObject, "OnTriggerEnter", c);
                            }
                            continue;
                        }
                        // Of two moving bodies, the lighter gives way.
                        if (o != null && o.Moving && o.mass < b.mass) PushOut(o, s, c, dt);
                        else PushOut(b, c, s, dt);
                        seenContacts.Add(pair);
                        if (contacts.Add(pair))
                        {
                            Send(c.gameObject, b.gameObject, "OnCollisionEnter", new Collision { collider = s });
                            Send(s.gameObject, o?.gameObject, "OnCollisionEnter", new Collision { collider = c });
                        }
                    }
                }
            }
            foreach (var pair in triggers.ToList())
            {
                if (seenTriggers.Contains(pair)) continue;
                triggers.Remove(pair);
                if (!pair.Item1.destroyed && !pair.Item2.destroyed)
                {
                    Send(pair.Item1.gameObject, pair.Item1.attachedRigidbody?.gameObject, "OnTriggerExit", pair.Item2);
                    Send(pair.Item2.gameObject, pair.Item2.attachedRigidbody?.gameObject, "OnTriggerExit", pair.Item1);
                }
            }
            // Contacts that ended are dropped without an OnCollisionExit message, and no Stay
            // message is sent for triggers or contacts. Unity sends OnCollisionExit,
            // OnCollisionStay and OnTriggerStay.
            contacts.IntersectWith(seenContacts);
        }

        /// <summary>Whether the two bodies are one, or parts of one: under the same outermost body.</summary>
        static bool Joined(Rigidbody a, Rigidbody b) => Outermost(a) == Outermost(b);

        static Rigidbody Outermost(Rigidbody b)
        {
            for (Transform t = b.transform.parent; t != null; t = t.parent)
                b = t.gameObject.GetComponent<Rigidbody>() ?? b;
            return b;
        }

        /// <summary>Whether the boxes overlap by more than a touch along every axis.</summary>
        internal static bool Overlap(Bounds a, Bounds b)
        {
            for (int axis = 0; axis < 3; axis++)
                if (Get(a.max, axis) <= Get(b.min, axis) + 0.001f || Get(b.max, axis) <= Get(a.min, axis) + 0.001f) return false;
            return true;
        }

        static int Depth(Rigidbody b)
        {
            int d = 0;
            for (Transform t = b.transform.parent; t != null; t = t.parent) d++;
            return d;
        }

        /// <summary>Pushes the body out along the shallowest axis, never down into a collider that bears it, stops it
        /// along that axis and rubs it along the others in proportion to the push (Coulomb friction).</summary>
        static void PushOut(Rigidbody b, Collider c, Collider s, float dt)
        {
            Bounds cb = c.bounds, sb = s.bounds;
            float best = float.MaxValue;
            Vector3 push = Vector3.zero;
            bool? borne = null;
            for (int axis = 0; axis < 3; axis++)
            {
                float up = Get(sb.max, axis) - Get(cb.min, axis);
                float down = Get(cb.max, axis) - Get(sb.min, axis);
                if (up < best) { best = up; push = Vector3.zero; Set(ref push, axis, up); }
                if (down < best && (axis != 1 || !(borne ??= Borne(b, cb, s)))) { best = down; push = Vector3.zero; Set(ref push, axis, -down); }
            }
            if (best <= 0) return;
            b.transform.position += push;
            Vector3 n = push.normalized;
            Vector3 v = b.velocity;
            float into = Vector3.Dot(v, n);
            if (into < 0) v -= n * into;
            Vector3 along = v - n * Vector3.Dot(v, n), rolling = Vector3.zero;
            if (n.y > 0.5f && b.GetComponent<UnityStandardAssets.Vehicles.Car.CarController>() != null)
            {
                // A car rolls on its wheels: along its heading the ground rubs only the wheels' share.
                Vector3 heading = b.transform.forward;
                heading.y = 0;
                rolling = heading.normalized * Vector3.Dot(along, heading.normalized);
                along -= rolling;
            }
            float rub = Friction * (Mathf.Max(-into, 0) + gravity.magnitude * dt);
            b.velocity = v - Rub(along, rub) - Rub(rolling, rub * Rolling);
            if (n.y > 0.5f) b.angularVelocity *= Mathf.Clamp01(1 - 5 * dt);
        }

        /// <summary>Whether a solid collider other than s bears the box: its top lies at the box's bottom or in its lower half.</summary>
        static bool Borne(Rigidbody b, Bounds cb, Collider s)
        {
            foreach (Collider x in Host.Colliders)
            {
                if (x == s || !x.Live || x.isTrigger) continue;
                Bounds xb = x.bounds;
                if (xb.max.y < cb.min.y - 0.01f || xb.max.y >= cb.center.y || xb.max.x <= cb.min.x || xb.min.x >= cb.max.x
                    || xb.max.z <= cb.min.z || xb.min.z >= cb.max.z) continue;
                Rigidbody o = x.attachedRigidbody;
                if (o == null || !Joined(o, b)) return true;
            }
            return false;
        }

        static Vector3 Rub(Vector3 slide, float rub) => slide.magnitude <= rub ? slide : slide.normalized * rub;

        static void Send(GameObject go, GameObject body, string message, object arg)
        {
            Host.SendMessage(go, message, arg);
            if (body != null && body != go) Host.SendMessage(body, message, arg);
        }
    }
}
