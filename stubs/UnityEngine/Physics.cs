// Stands in for the Unity engine's physics, which is not rebuilt: a Rigidbody moves by its velocity
// each fixed step; raycasts and contacts use the box and sphere colliders only, sending
// OnCollisionEnter/Stay and OnTriggerEnter and bouncing a body off the face it hits; layer pairs set
// by IgnoreLayerCollision never touch. Also Camera and LayerMask.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider?.transform;
        public Rigidbody rigidbody => collider?.attachedRigidbody;
    }

    public struct ContactPoint
    {
        public Vector3 point, normal;
        public Collider thisCollider, otherCollider;
    }

    public class Collision
    {
        public Collider collider;
        public ContactPoint[] contacts;
        public Vector3 relativeVelocity;
        public Rigidbody rigidbody;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public bool isKinematic, useGravity = true;
        public float maxAngularVelocity = 7;
        public RigidbodyConstraints constraints;
        public CollisionDetectionMode collisionDetectionMode;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
    }

    public abstract class Collider : Component
    {
        public bool isTrigger, enabled = true;
        public Vector3 center;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        // Where the collider is nearest to p, and the outward normal there (world space).
        internal abstract (Vector3 point, Vector3 normal) Closest(Vector3 p);
        internal abstract bool Raycast(Ray r, float inflate, out float distance, out Vector3 normal);
        internal virtual float Radius => 0;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        Vector3 World => transform.TransformPoint(center);
        internal override float Radius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
        internal override (Vector3, Vector3) Closest(Vector3 p)
        {
            Vector3 n = (p - World).normalized;
            if (n == Vector3.zero) n = Vector3.up;
            return (World + n * Radius, n);
        }
        internal override bool Raycast(Ray r, float inflate, out float distance, out Vector3 normal)
        {
            float rad = Radius + inflate;
            Vector3 oc = r.origin - World;
            float b = Vector3.Dot(oc, r.direction), c = oc.sqrMagnitude - rad * rad, disc = b * b - c;
            distance = -b - (float)Math.Sqrt(Math.Max(disc, 0));
            normal = ((r.origin + r.direction * distance) - World).normalized;
            return disc >= 0 && c > 0 && distance >= 0;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        Vector3 Half { get { Vector3 s = transform.lossyScale; return new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) / 2; } }
        Vector3 Local(Vector3 p) => Quaternion.Inverse(transform.rotation) * (p - transform.TransformPoint(center));
        Vector3 World(Vector3 l) => transform.TransformPoint(center) + transform.rotation * l;

        internal override (Vector3, Vector3) Closest(Vector3 p)
        {
            Vector3 l = Local(p), h = Half, q = new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
            if (q != l) return (World(q), transform.rotation * (l - q).normalized);
            // Inside: the nearest face.
            int axis = 0; float best = float.MaxValue;
            for (int i = 0; i < 3; i++) if (h[i] - Math.Abs(l[i]) < best) { best = h[i] - Math.Abs(l[i]); axis = i; }
            Vector3 n = Vector3.zero; n[axis] = l[axis] < 0 ? -1 : 1;
            q[axis] = h[axis] * n[axis];
            return (World(q), transform.rotation * n);
        }
        internal override bool Raycast(Ray r, float inflate, out float distance, out Vector3 normal)
        {
            Vector3 o = Local(r.origin), d = Quaternion.Inverse(transform.rotation) * r.direction, h = Half + Vector3.one * inflate;
            float tmin = float.MinValue, tmax = float.MaxValue; int axis = 0; float sign = 1;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f) { if (Math.Abs(o[i]) > h[i]) { distance = 0; normal = default; return false; } continue; }
                float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                if (Math.Min(t1, t2) > tmin) { tmin = Math.Min(t1, t2); axis = i; sign = d[i] > 0 ? -1 : 1; }
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            Vector3 n = Vector3.zero; n[axis] = sign;
            distance = tmin; normal = transform.rotation * n;
            return tmin <= tmax && tmin >= 0;
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        // Colliders this close count as touching, so a body resting on another stays in contact.
        const float ContactOffset = 0.01f;
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static readonly bool[,] ignored = new bool[32, 32];
        internal static void Reset() { touching.Clear(); Array.Clear(ignored); gravity = new Vector3(0, -9.81f, 0); }
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) => ignored[layer1, layer2] = ignored[layer2, layer1] = ignore;

        static IEnumerable<Collider> Colliders() => PlayerLoop.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled).ToList();

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask) => Cast(ray, 0, out hit, maxDistance, layerMask);
        /// <summary>
        /// Without a mask every layer is hit here, the Ignore Raycast layer included. Unity's
        /// default mask leaves that layer out.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) => Cast(ray, 0, out hit, maxDistance, -1);
        public static bool Raycast(Ray ray, out RaycastHit hit) => Cast(ray, 0, out hit, float.PositiveInfinity, -1);
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask) =>
            Cast(new Ray(origin, direction), radius, out hit, maxDistance, layerMask);

        static bool Cast(Ray ray, float radius, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = default; hit.distance = float.MaxValue;
            foreach (Collider c in Colliders())
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, radius, out float d, out Vector3 n) && d <= maxDistance && d < hit.distance)
                    hit = new RaycastHit { distance = d, normal = n, point = (ray.origin + ray.direction * d) - n * radius, collider = c };
            return hit.collider != null;
        }

        // One fixed step: bodies move by their velocity, then touching colliders bounce and get their messages.
        internal static void Simulate(float dt)
        {
            var all = Colliders().ToDictionary(c => c, c => c.attachedRigidbody);
            var now = new HashSet<(Collider, Collider)>();
            foreach (Rigidbody body in all.Values.Where(b => b != null && !b.isKinematic).Distinct().ToList())
            {
                if (body.useGravity) body.velocity += gravity * dt;
                var k = body.constraints;
                if ((k & RigidbodyConstraints.FreezePositionX) != 0) body.velocity.x = 0;
                if ((k & RigidbodyConstraints.FreezePositionY) != 0) body.velocity.y = 0;
                if ((k & RigidbodyConstraints.FreezePositionZ) != 0) body.velocity.z = 0;
                body.transform.position += body.velocity * dt;
                float w = Math.Min(body.angularVelocity.magnitude, body.maxAngularVelocity);
                if (w > 0 && (k & RigidbodyConstraints.FreezeRotation) != RigidbodyConstraints.FreezeRotation)
                    body.transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, body.angularVelocity) * body.transform.rotation;
                foreach (Collider mine in all.Keys.Where(c => all[c] == body))
                    foreach (Collider other in all.Keys.Where(c => all[c] != body && !ignored[mine.gameObject.layer, c.gameObject.layer]))
                        if (Touch(body, mine, other, out ContactPoint contact) && !now.Contains((other, mine))) now.Add(Key(mine, other, contact, body));
            }
            // Pairs that stopped touching are dropped silently here: no OnCollisionExit or
            // OnTriggerExit is sent, and triggers never get OnTriggerStay. Unity sends all three.
            touching.RemoveWhere(p => !now.Contains(p));
        }

        static (Collider, Collider) Key(Collider a, Collider b, ContactPoint contact, Rigidbody body)
        {
            var key = (a, b);
            bool enter = touching.Add(key);
            if (a.isTrigger || b.isTrigger)
            {
                if (enter) { Message(a, "OnTriggerEnter", b); Message(b, "OnTriggerEnter", a); }
                return key;
            }
            string m = enter ? "OnCollisionEnter" : "OnCollisionStay";
            Rigidbody other = b.attachedRigidbody;
            Vector3 rv = body.velocity - (other?.velocity ?? Vector3.zero);
            Message(a, m, new Collision { collider = b, rigidbody = other, relativeVelocity = rv, contacts = new[] { new ContactPoint { point = contact.point, normal = contact.normal, thisCollider = a, otherCollider = b } } });
            Message(b, m, new Collision { collider = a, rigidbody = body, relativeVelocity = -rv, contacts = new[] { new ContactPoint { point = contact.point, normal = -contact.normal, thisCollider = b, otherCollider = a } } });
            return key;
        }

        static void Message(Collider c, string name, object arg)
        {
            // Only active and enabled behaviours get the message here. Unity also sends collision
            // and trigger messages to disabled MonoBehaviours.
            foreach (GameObject g in new[] { c.gameObject, c.attachedRigidbody?.gameObject }.Where(g => g != null).Distinct())
                foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
                    if (b.isActiveAndEnabled && !b.destroyed) b.Call(name, arg);
        }

        // Whether a body's collider touches another; if so (and neither is a trigger) it is pushed out
        // and bounced off the face it hit. The normal points from the other collider to the body.
        static bool Touch(Rigidbody body, Collider mine, Collider other, out ContactPoint contact)
        {
            contact = default;
            Vector3 centre = mine.transform.TransformPoint(mine.center);
            float r = mine is SphereCollider ? mine.Radius : 0;
            Vector3 p, n;
            if (mine is BoxCollider box)
            {
                // A box body: the other collider's nearest point inside the box is the contact.
                (p, _) = other.Closest(centre);
                var (q, face) = box.Closest(p);
                float inside = -Vector3.Dot(p - q, face);
                if (inside < -ContactOffset) return false;
                contact = new ContactPoint { point = p, normal = -face };
                n = -face; r = inside;
            }
            else
            {
                (p, n) = other.Closest(centre);
                r -= Vector3.Dot(centre - p, n);
                if (r <= -ContactOffset) return false;
                contact = new ContactPoint { point = p, normal = n };
            }
            if (!mine.isTrigger && !other.isTrigger && r > 0) body.transform.position += n * r;
            if (!mine.isTrigger && !other.isTrigger)
            {
                float vn = Vector3.Dot(body.velocity, contact.normal);
                // Reverses the approaching part of the velocity in full, which is an elastic
                // bounce. Unity's default material has no bounciness, so there the body would stop
                // moving along the normal instead.
                if (vn < 0) body.velocity -= 2 * vn * contact.normal;
            }
            return true;
        }
    }

    public struct LayerMask
    {
        // Unity's built-in layers; the host or a test names the rest with SetLayerName.
        static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
        static readonly string[] names = new string[32];
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        public static int NameToLayer(string name) => Array.IndexOf(names, name);
        public static string LayerToName(int layer) => names[layer] ?? "";
        public static int GetMask(params string[] layers) => layers.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | 1 << l);
        public static void SetLayerName(int layer, string name) => names[layer] = name;
        internal static void Reset() { Array.Clear(names); for (int i = 0; i < 8; i++) names[i] = builtIn[i] == "" ? null : builtIn[i]; }
        static LayerMask() => Reset();
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public int cullingMask = -1;
        public float aspect => (float)Screen.width / Screen.height;
        public static Camera main => PlayerLoop.objects.Where(g => g.activeInHierarchy && g.tag == "MainCamera")
            .SelectMany(g => g.components.OfType<Camera>()).FirstOrDefault(c => c.enabled);

        // Perspective: screen pixels (0,0 bottom left) to a direction in the camera's frame at depth 1.
        Vector3 ViewDir(Vector3 screen)
        {
            float th = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            return new Vector3((screen.x / Screen.width * 2 - 1) * th * aspect, (screen.y / Screen.height * 2 - 1) * th, 1);
        }
        /// <summary>
        /// The ray starts at the camera's position here. Unity starts it on the near clip plane.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 screen) => new Ray(transform.position, transform.rotation * ViewDir(screen));
        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            float th = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            return new Vector3((l.x / l.z / (th * aspect) + 1) / 2 * Screen.width, (l.y / l.z / th + 1) / 2 * Screen.height, l.z);
        }
    }
}
