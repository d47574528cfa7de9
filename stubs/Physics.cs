/*
 * Plain stand-in for the Unity engine: cameras, sound sources and a small physics of axis-aligned
 * boxes (gravity, forces, push-out of solid boxes, trigger and collision messages, ray casts).
 * Not a physics engine: just what the game's scripts rely on.
 */
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>With every mass 1, both modes change the velocity by the force.</summary>
    public enum ForceMode { Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public bool useGravity = true;

        /// <summary>No effect on a kinematic body.</summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            velocity += force;
        }
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public abstract Bounds bounds { get; }

        /// <summary>The nearest Rigidbody on this object or its parents.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
                    if (body != null) return body;
                }
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;

        public override Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 s = Vector3.Scale(scale, size);
                // Only the center is turned by the rotation, and the size stays on the world axes.
                // So a turned box keeps its unturned extent here, unlike Unity, whose bounds grow
                // to enclose the rotated box.
                return new Bounds(transform.position + transform.rotation * Vector3.Scale(scale, center), new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
        /// <summary>Points from the other box toward the one that receives the message.</summary>
        public Vector3 normal;
    }

    public class Collision
    {
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
        public Collider collider { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        const float touch = 0.001f;
        internal static HashSet<KeyValuePair<Collider, Collider>> contacts = new HashSet<KeyValuePair<Collider, Collider>>();

        static List<Collider> Active()
        {
            return EngineHost.objects.Where(g => g.live && g.active).SelectMany(g => g.components).OfType<Collider>().Where(c => c.enabled && !c.destroyed).ToList();
        }

        /// <summary>Overlap depth per axis; negative where the boxes are apart.</summary>
        static Vector3 Overlap(Bounds a, Bounds b)
        {
            Vector3 o = new Vector3();
            for (int i = 0; i < 3; i++) o[i] = Mathf.Min(a.max[i], b.max[i]) - Mathf.Max(a.min[i], b.min[i]);
            return o;
        }

        static int Shallowest(Vector3 o) { return o.x <= o.y && o.x <= o.z ? 0 : o.y <= o.z ? 1 : 2; }

        static Vector3 Axis(int i) { Vector3 v = new Vector3(); v[i] = 1; return v; }

        internal static void Step(float dt)
        {
            List<Collider> colliders = Active();
            foreach (Rigidbody body in colliders.Select(c => c.attachedRigidbody).Where(b => b != null && !b.isKinematic).Distinct())
            {
                if (body.useGravity) body.velocity += gravity * dt;
                body.transform.position += body.velocity * dt;
            }
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++) PushOut(colliders[i], colliders[j]);
            }
            HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    // Any pair with at least one Rigidbody gets messages here, kinematic bodies
                    // and static colliders included. Unity sends collision (not trigger) messages
                    // only when one of the two bodies is non-kinematic.
                    if ((ra == null && rb == null) || ra == rb) continue;
                    Vector3 o = Overlap(a.bounds, b.bounds);
                    if (o.x < -touch || o.y < -touch || o.z < -touch) continue;
                    KeyValuePair<Collider, Collider> key = new KeyValuePair<Collider, Collider>(a, b);
                    now.Add(key);
                    Send(a, b, contacts.Contains(key) ? "Stay" : "Enter");
                }
            }
            foreach (KeyValuePair<Collider, Collider> old in contacts.Where(k => !now.Contains(k)).ToList())
            {
                if (!old.Key.gameObject.destroyed && !old.Value.gameObject.destroyed) Send(old.Key, old.Value, "Exit");
            }
            contacts = now;
        }

        /// <summary>A moving solid box leaves another along the shallowest axis (two moving ones half each).</summary>
        static void PushOut(Collider a, Collider b)
        {
            if (a.isTrigger || b.isTrigger) return;
            Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
            bool moveA = ra != null && !ra.isKinematic, moveB = rb != null && !rb.isKinematic;
            if ((!moveA && !moveB) || ra == rb) return;
            Bounds ba = a.bounds, bb = b.bounds;
            Vector3 o = Overlap(ba, bb);
            if (o.x <= 0 || o.y <= 0 || o.z <= 0) return;
            int axis = Shallowest(o);
            float sign = ba.center[axis] < bb.center[axis] ? -1f : 1f;
            float share = moveA && moveB ? 0.5f : 1f;
            if (moveA) Push(ra, axis, sign, o[axis] * share);
            if (moveB) Push(rb, axis, -sign, o[axis] * share);
        }

        static void Push(Rigidbody body, int axis, float sign, float depth)
        {
            body.transform.position += Axis(axis) * (sign * depth);
            Vector3 v = body.velocity;
            if (v[axis] * sign < 0) v[axis] = 0;
            body.velocity = v;
        }

        static void Send(Collider a, Collider b, string phase)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            Deliver(a, b, phase, trigger);
            Deliver(b, a, phase, trigger);
        }

        /// <summary>To the receiver's object and, when elsewhere, its Rigidbody's object; disabled scripts included.</summary>
        static void Deliver(Collider receiver, Collider other, string phase, bool trigger)
        {
            object arg = other;
            if (!trigger)
            {
                Bounds r = receiver.bounds, s = other.bounds;
                int axis = Shallowest(Overlap(r, s));
                Vector3 normal = Axis(axis) * (r.center[axis] >= s.center[axis] ? 1f : -1f);
                arg = new Collision { collider = other, contacts = new[] { new ContactPoint { normal = normal, point = (r.center + s.center) * 0.5f } } };
            }
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
            List<GameObject> targets = new List<GameObject> { receiver.gameObject };
            Rigidbody body = receiver.attachedRigidbody;
            if (body != null && body.gameObject != receiver.gameObject) targets.Add(body.gameObject);
            foreach (GameObject go in targets.Where(g => g.active && !g.destroyed)) go.SendMessage(message, arg);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            RaycastHit[] hits = RaycastAll(ray);
            hitInfo = hits.OrderBy(h => h.distance).FirstOrDefault();
            return hits.Length > 0;
        }

        public static RaycastHit[] RaycastAll(Ray ray)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Active())
            {
                Bounds b = c.bounds;
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                bool miss = false;
                for (int i = 0; i < 3 && !miss; i++)
                {
                    float o = ray.origin[i], d = ray.direction[i];
                    if (Mathf.Abs(d) < 1e-8f) { miss = o < b.min[i] || o > b.max[i]; continue; }
                    float t1 = (b.min[i] - o) / d, t2 = (b.max[i] - o) / d;
                    near = Mathf.Max(near, Mathf.Min(t1, t2));
                    far = Mathf.Min(far, Mathf.Max(t1, t2));
                }
                if (miss || near > far || far < 0) continue;
                // A ray starting inside a box hits it at distance 0 in this stub, unlike Unity,
                // which does not report colliders that contain the ray's origin.
                float distance = Mathf.Max(near, 0);
                hits.Add(new RaycastHit { collider = c, distance = distance, point = ray.origin + ray.direction * distance });
            }
            return hits.ToArray();
        }
    }

    /// <summary>Orthographic only: orthographicSize is half the view's height in world units.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public int cullingMask = -1;

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                return EngineHost.objects.Where(g => g.live && g.active && g.tag == "MainCamera")
                    .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
            }
        }

        float PixelsPerUnit { get { return Screen.height / (2f * orthographicSize); } }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            // The camera's rotation is ignored and only its position offsets the view, unlike
            // Unity, which maps points through the camera's full transform.
            return new Vector3((p.x - c.x) * PixelsPerUnit + Screen.width / 2f, (p.y - c.y) * PixelsPerUnit + Screen.height / 2f, p.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - Screen.width / 2f) / PixelsPerUnit + c.x, (p.y - Screen.height / 2f) / PixelsPerUnit + c.y, c.z + p.z);
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(p.x, p.y, 0));
            return new Ray(origin, Vector3.forward);
        }
    }

    public class Mesh : Object
    {
        public Bounds bounds = new Bounds(Vector3.zero, new Vector3(1, 1, 0));
    }

    /// <summary>Holds a unit quad, as the sprites' meshes are.</summary>
    public class MeshFilter : Component
    {
        public Mesh mesh = new Mesh();
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true once set, since nothing here ends playback, unlike Unity, where it
        /// turns false when a non-looping clip finishes.
        /// </summary>
        public void Play() { isPlaying = true; }
    }
}
