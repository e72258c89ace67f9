// Stand-in for the Unity engine (UnityEngine): orthographic Camera projections, layers, box colliders, Physics raycasts and the trigger/collision messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        float? aspectSet;
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float aspect { get { return aspectSet ?? (float)Screen.width / Screen.height; } set { aspectSet = value; } }
        public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);
        public int cullingMask { get; set; } = -1;
        public float depth { get; set; }
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        static List<Camera> Enabled()
        {
            List<Camera> list = new List<Camera>();
            foreach (GameObject go in Engine.objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components) if (c is Camera cam && cam.enabled && !cam.destroyed) list.Add(cam);
            return list;
        }
        // The enabled camera tagged "MainCamera"; when none is tagged, the first enabled camera.
        public static Camera main { get { List<Camera> l = Enabled(); return l.Find(c => c.tag == "MainCamera") ?? (l.Count > 0 ? l[0] : null); } }
        public static Camera[] allCameras { get { List<Camera> l = Enabled(); l.Sort((a, b) => a.depth.CompareTo(b.depth)); return l.ToArray(); } }

        Vector3 ViewSize { get { return new Vector3(2f * orthographicSize * aspect, 2f * orthographicSize, 1f); } }

        /// <summary>
        /// The orthographic flag is ignored and every projection here is orthographic, unlike
        /// Unity, which projects in perspective when the flag is false.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 world)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            Vector3 size = ViewSize;
            return new Vector3(local.x / size.x + 0.5f, local.y / size.y + 0.5f, local.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 viewport)
        {
            Vector3 size = ViewSize;
            Vector3 local = new Vector3((viewport.x - 0.5f) * size.x, (viewport.y - 0.5f) * size.y, viewport.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
        public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z); }
        public Vector3 WorldToScreenPoint(Vector3 world) { return ViewportToScreenPoint(WorldToViewportPoint(world)); }
        public Vector3 ScreenToWorldPoint(Vector3 screen) { return ViewportToWorldPoint(ScreenToViewportPoint(screen)); }
        public Ray ViewportPointToRay(Vector3 viewport)
        {
            return new Ray(ViewportToWorldPoint(new Vector3(viewport.x, viewport.y, nearClipPlane)), transform.forward);
        }
        public Ray ScreenPointToRay(Vector3 screen) { return ViewportPointToRay(ScreenToViewportPoint(screen)); }

        internal override void CopyFrom(Component source)
        {
            base.CopyFrom(source);
            Camera s = (Camera)source;
            orthographic = s.orthographic; orthographicSize = s.orthographicSize; aspectSet = s.aspectSet; backgroundColor = s.backgroundColor;
            cullingMask = s.cullingMask; depth = s.depth; nearClipPlane = s.nearClipPlane; farClipPlane = s.farClipPlane;
        }
    }

    public struct LayerMask
    {
        /// <summary>
        /// Layer names come from this fixed table rather than from the project's settings, and an
        /// unknown name gives -1.
        /// </summary>
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "GUI", "Ufo" };
        public int value;
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
        public static string LayerToName(int layer) { return layer >= 0 && layer < names.Length ? names[layer] ?? "" : ""; }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) { return origin + direction * distance; }
        public override string ToString() { return "Origin: " + origin + ", Dir: " + direction; }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    public class Collider : Component
    {
        internal bool removed;
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        /// <summary>
        /// A collider that is not a BoxCollider has a zero-size box at its position here, so rays
        /// and overlaps almost never reach it.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        internal bool Live { get { return enabled && !removed && !destroyed && gameObject != null && gameObject.activeInHierarchy; } }
        internal override void CopyFrom(Component source) { Collider s = (Collider)source; enabled = s.enabled; isTrigger = s.isTrigger; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;
        // Axis aligned: the local box scaled by lossyScale around the transformed center.
        public override Bounds bounds
        {
            get
            {
                Vector3 s = Vector3.Scale(size, transform.lossyScale);
                return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
        internal override void CopyFrom(Component source) { base.CopyFrom(source); BoxCollider s = (BoxCollider)source; center = s.center; size = s.size; }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        static Dictionary<long, Collider[]> touching = new Dictionary<long, Collider[]>();

        static List<Collider> LiveColliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (GameObject go in Engine.objects.ToArray())
                foreach (Component c in go.components) if (c is Collider col && col.Live) list.Add(col);
            return list;
        }

        static bool Hit(Collider col, Ray ray, out float distance)
        {
            Bounds b = col.bounds;
            Vector3 min = b.min, max = b.max;
            double tMin = double.NegativeInfinity, tMax = double.PositiveInfinity;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
            distance = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9) { if (o[i] < lo[i] || o[i] > hi[i]) return false; continue; }
                double t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
            }
            if (tMin > tMax || tMin < 0) return false;
            distance = (float)tMin;
            return true;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider col in LiveColliders())
            {
                if ((layerMask & (1 << col.gameObject.layer)) == 0 || !Hit(col, ray, out float d) || d > distance) continue;
                // The normal is always the reverse of the ray direction, unlike Unity, which
                // reports the surface normal of the collider.
                hits.Add(new RaycastHit { collider = col, distance = d, point = ray.GetPoint(d), normal = -ray.direction });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
            return hits.Length > 0;
        }
        public static bool Raycast(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return RaycastAll(ray, distance, layerMask).Length > 0; }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
        }

        // Each frame: pairs of live colliders whose boxes overlap get the trigger or collision messages.
        internal static void Step()
        {
            List<Collider> cols = LiveColliders();
            Dictionary<long, Collider[]> now = new Dictionary<long, Collider[]>();
            List<Action> messages = new List<Action>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    // Only axis-aligned bounds are tested, and no Rigidbody is needed on either
                    // collider, unlike Unity, where at least one of the pair must carry one.
                    if (a.gameObject == b.gameObject || !a.bounds.Intersects(b.bounds)) continue;
                    int ia = a.GetInstanceID(), ib = b.GetInstanceID();
                    long key = ((long)Math.Min(ia, ib) << 32) | (uint)Math.Max(ia, ib);
                    now[key] = new[] { a, b };
                    bool known = touching.ContainsKey(key);
                    if (a.isTrigger || b.isTrigger) messages.Add(() => Send(a, b, known ? "OnTriggerStay" : "OnTriggerEnter"));
                    else if (!known) messages.Add(() => Send(a, b, "OnCollisionEnter"));
                }
            foreach (KeyValuePair<long, Collider[]> old in touching)
            {
                Collider a = old.Value[0], b = old.Value[1];
                if (!now.ContainsKey(old.Key) && a.Live && b.Live && (a.isTrigger || b.isTrigger)) messages.Add(() => Send(a, b, "OnTriggerExit"));
            }
            touching = now;
            foreach (Action m in messages) m();
        }

        static void Send(Collider a, Collider b, string message)
        {
            bool collision = message == "OnCollisionEnter";
            // Trigger messages pass the other Collider itself, while OnCollisionEnter gets a
            // Collision holding only the other collider, with no contact points or velocity as in
            // Unity.
            if (!a.destroyed && a.gameObject.activeInHierarchy) Engine.Message(a.gameObject, message, collision ? new Collision { collider = b } : (object)b);
            if (!b.destroyed && b.gameObject.activeInHierarchy) Engine.Message(b.gameObject, message, collision ? new Collision { collider = a } : (object)a);
        }

        internal static void Reset() { touching.Clear(); }
    }
}
