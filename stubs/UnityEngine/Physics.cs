// Stand-in for Unity's physics and cameras: axis-aligned box colliders (optionally triggers),
// rigidbodies moved by their velocity with drag, trigger enter events, nearest-hit raycasts, and a
// perspective camera's projections. There is no renderer: a render fills the target with the
// camera's background colour.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Behaviour
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public bool isTrigger;

        internal Vector3 Center
        {
            get { return transform.position + transform.rotation * center; }
        }

        internal bool Overlaps(Collider other)
        {
            Vector3 d = Center - other.Center, s = (size + other.size) / 2;
            return Math.Abs(d.x) < s.x && Math.Abs(d.y) < s.y && Math.Abs(d.z) < s.z;
        }

        // Distance along the ray to where it enters the box, or -1 if it misses (or starts inside).
        internal float Intersect(Ray ray)
        {
            Vector3 c = Center, o = ray.origin, d = ray.direction;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            float[] oc = { o.x - c.x, o.y - c.y, o.z - c.z }, dir = { d.x, d.y, d.z }, half = { size.x / 2, size.y / 2, size.z / 2 };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dir[i]) < 1e-9f)
                {
                    if (Math.Abs(oc[i]) > half[i]) return -1;
                    continue;
                }
                float t1 = (-half[i] - oc[i]) / dir[i], t2 = (half[i] - oc[i]) / dir[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far && near >= 0 ? near : -1;
        }
    }

    public class BoxCollider : Collider
    {
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64
    }

    public class Rigidbody : Behaviour
    {
        /// <summary>
        /// No gravity, mass or collision response: Physics.Step applies only velocity and drag,
        /// unlike Unity's rigidbody, which falls under gravity by default. Constraints are stored
        /// but nothing reads them.
        /// </summary>
        public Vector3 velocity;
        public float drag;
        public RigidbodyConstraints constraints;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;

        public Transform transform
        {
            get { return collider.transform; }
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;
        static readonly HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();

        static List<Collider> Colliders()
        {
            var list = new List<Collider>();
            foreach (Component c in Player.components)
            {
                if (c is Collider col && col.enabled && col.gameObject.activeInHierarchy) list.Add(col);
            }
            return list;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit { distance = float.PositiveInfinity };
            foreach (Collider c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float t = c.Intersect(ray);
                if (t >= 0 && t <= maxDistance && t < hitInfo.distance) hitInfo = new RaycastHit { point = ray.GetPoint(t), distance = t, collider = c };
            }
            return hitInfo.collider != null;
        }

        // One physics step: rigidbodies move by their velocity, drag slows them, and two colliders,
        // one a trigger, that start to overlap each get OnTriggerEnter with the other.
        internal static void Step(float dt)
        {
            foreach (Component c in Player.components.ToArray())
            {
                if (!(c is Rigidbody body) || !body.gameObject.activeInHierarchy) continue;
                body.transform.position += body.velocity * dt;
                body.velocity *= Math.Max(0, 1 - body.drag * dt);
            }
            List<Collider> cols = Colliders();
            var now = new HashSet<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < cols.Count; i++)
            {
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    // Neither collider needs a rigidbody here, unlike Unity, which sends trigger
                    // events only when one of the pair has one. Only enter events are sent; there
                    // is no stay or exit.
                    if (!(a.isTrigger || b.isTrigger) || !a.Overlaps(b)) continue;
                    var pair = new KeyValuePair<Collider, Collider>(a, b);
                    now.Add(pair);
                    if (touching.Contains(pair)) continue;
                    SendTriggerEnter(a, b);
                    SendTriggerEnter(b, a);
                }
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        static void SendTriggerEnter(Collider to, Collider other)
        {
            foreach (Component c in to.gameObject.components.ToArray())
            {
                if (c is MonoBehaviour m && m.running) m.Send("OnTriggerEnter", other);
            }
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        /// <summary>
        /// Not read by any projection here; cullingMask is likewise never read.
        /// </summary>
        public bool orthographic;
        public float orthographicSize = 5;
        public int cullingMask = -1;
        public Color backgroundColor;
        public RenderTexture targetTexture;

        public static Camera main
        {
            get
            {
                foreach (Component c in Player.components)
                {
                    if (c is Camera cam && cam.enabled && cam.gameObject.activeInHierarchy && cam.gameObject.tag == "MainCamera") return cam;
                }
                return null;
            }
        }

        float Width
        {
            get { return targetTexture ? targetTexture.width : Screen.width; }
        }

        float Height
        {
            get { return targetTexture ? targetTexture.height : Screen.height; }
        }

        float TanHalfFov
        {
            get { return (float)Math.Tan(fieldOfView * Math.PI / 360); }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float tan = TanHalfFov, aspect = Width / Height;
            return new Vector3((l.x / (l.z * tan * aspect) + 1) * Width / 2, (l.y / (l.z * tan) + 1) * Height / 2, l.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float tan = TanHalfFov, aspect = Width / Height;
            var l = new Vector3((position.x / Width * 2 - 1) * tan * aspect * position.z, (position.y / Height * 2 - 1) * tan * position.z, position.z);
            return transform.position + transform.rotation * l;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            // The ray starts at the camera's position here, while Unity's starts on the near clip
            // plane.
            return new Ray(transform.position, ScreenToWorldPoint(new Vector3(position.x, position.y, 1)) - transform.position);
        }

        public void Render()
        {
            if (targetTexture) targetTexture.Fill(backgroundColor);
        }
    }
}
