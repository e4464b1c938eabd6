// Stand-in for UnityEngine.Physics, Camera, Collider, BoxCollider and Collision (engine not available
// here): ray and sphere queries against the box colliders of active objects; camera screen<->world maths.
using System;

namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        public static bool Raycast(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        { RaycastHit hit; return Cast(ray, 0f, distance, layerMask, out hit); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        { return Cast(ray, 0f, distance, layerMask, out hitInfo); }

        // The ray's boxes grown by the radius: close enough to a swept sphere for the game's uses.
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        { return Cast(ray, radius, distance, layerMask, out hitInfo); }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
        {
            foreach (var box in Boxes(layerMask)) if (box.DistanceTo(position) <= radius) return true;
            return false;
        }

        // Nearest hit on an enabled BoxCollider of an active object whose layer is in the mask.
        static bool Cast(Ray ray, float radius, float distance, int layerMask, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            // Only BoxColliders are tested here, while Unity's queries also hit sphere, capsule,
            // mesh and other collider types; the same holds for CheckSphere.
            foreach (var box in Boxes(layerMask))
            {
                float t;
                Vector3 normal;
                if (!box.Intersect(ray, radius, out t, out normal) || t > distance || (found && t >= hitInfo.distance)) continue;
                found = true;
                hitInfo = new RaycastHit { point = ray.origin + ray.direction * t, normal = normal, distance = t, collider = box };
            }
            return found;
        }

        static System.Collections.Generic.IEnumerable<BoxCollider> Boxes(int layerMask)
        {
            foreach (var go in EngineHost.objects.ToArray())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (var c in go.comps.ToArray())
                {
                    var box = c as BoxCollider;
                    if (box != null && box.enabled && !box.destroyed) yield return box;
                }
            }
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);

        // World box: centre, unit axes and half sizes through the transform's localToWorldMatrix.
        void WorldBox(out Vector3 c, Vector3[] u, float[] h)
        {
            var m = transform.localToWorldMatrix;
            c = m.MultiplyPoint3x4(center);
            for (int i = 0; i < 3; i++)
            {
                var axis = new Vector3(i == 0 ? size.x * 0.5f : 0f, i == 1 ? size.y * 0.5f : 0f, i == 2 ? size.z * 0.5f : 0f);
                var a = m.MultiplyVector(axis);
                h[i] = a.magnitude;
                u[i] = h[i] > 1e-7f ? a / h[i] : Vector3.zero;
            }
            for (int i = 0; i < 3; i++)  // a flat box (zero size or scale) still has a face normal
                if (u[i] == Vector3.zero) { h[i] = 0f; u[i] = Vector3.Cross(u[(i + 1) % 3], u[(i + 2) % 3]).normalized; }
        }

        public override Bounds bounds
        {
            get
            {
                Vector3 c; var u = new Vector3[3]; var h = new float[3];
                WorldBox(out c, u, h);
                var e = Vector3.zero;
                for (int i = 0; i < 3; i++) e += new Vector3(Math.Abs(u[i].x), Math.Abs(u[i].y), Math.Abs(u[i].z)) * h[i];
                return new Bounds(c, e * 2f);
            }
        }

        // Slab test; a ray starting inside the box does not hit it (as in Unity).
        internal bool Intersect(Ray ray, float radius, out float t, out Vector3 normal)
        {
            Vector3 c; var u = new Vector3[3]; var h = new float[3];
            WorldBox(out c, u, h);
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            t = 0f; normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float half = h[i] + radius, e = Vector3.Dot(u[i], c - ray.origin), f = Vector3.Dot(u[i], ray.direction);
                if (Math.Abs(f) < 1e-9f) { if (Math.Abs(e) > half) return false; continue; }
                float t1 = (e - half) / f, t2 = (e + half) / f;
                if (t1 > t2) { var s = t1; t1 = t2; t2 = s; }
                if (t1 > tmin) { tmin = t1; normal = f > 0 ? -u[i] : u[i]; }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax || tmax < 0f) return false;
            }
            if (tmin < 0f) return false;
            t = tmin;
            return true;
        }

        internal float DistanceTo(Vector3 p)
        {
            Vector3 c; var u = new Vector3[3]; var h = new float[3];
            WorldBox(out c, u, h);
            float sum = 0f;
            for (int i = 0; i < 3; i++)
            {
                float s = Vector3.Dot(p - c, u[i]), excess = Math.Abs(s) - h[i];
                if (excess > 0f) sum += excess * excess;
            }
            return (float)Math.Sqrt(sum);
        }
    }

    public class Collision
    {
        /// <summary>
        /// Nothing in this stub sets collider, so collider and gameObject read null; Unity fills
        /// them for collision callbacks.
        /// </summary>
        public Collider collider { get; }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
    }

    // Screen <-> world for a camera at its transform looking along its forward (+z unrotated); the
    // viewport is the whole Screen.
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public bool isOrthoGraphic { get { return orthographic; } }
        public float orthographicSize { get; set; } = 5f;
        /// <summary>
        /// Fixed at 60 with no setter here; Unity's fieldOfView starts at 60 but can be set, and
        /// the same goes for nearClipPlane, fixed at 0.3.
        /// </summary>
        public float fieldOfView { get; } = 60f;
        public float nearClipPlane { get; } = 0.3f;
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        // The first enabled camera of an active object tagged "MainCamera", else the first one.
        public static Camera main
        {
            get
            {
                var all = allCameras;
                foreach (var c in all) if (c.gameObject.tag == "MainCamera") return c;
                // Unity returns null when no enabled camera is tagged MainCamera; this stub falls
                // back to the first enabled camera it finds.
                return all.Length > 0 ? all[0] : null;
            }
        }

        public static Camera[] allCameras
        {
            get { return Array.FindAll(Array.ConvertAll(Object.FindObjectsOfType(typeof(Camera)), o => (Camera)o), c => c.enabled); }
        }

        // Camera-space point (x right, y up, z forward) at depth z under a screen pixel.
        Vector3 ViewPoint(Vector3 screen, float z)
        {
            float nx = screen.x / Screen.width * 2f - 1f, ny = screen.y / Screen.height * 2f - 1f;
            if (orthographic) return new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, z);
            float tan = (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0);
            return new Vector3(nx * tan * aspect * z, ny * tan * z, z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            var t = transform;
            var near = t.position + t.rotation * ViewPoint(position, nearClipPlane);
            var direction = orthographic ? t.forward : near - t.position;
            return new Ray(near, direction);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) { return transform.position + transform.rotation * ViewPoint(position, position.z); }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float sx = orthographic ? orthographicSize * aspect : p.z * (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0) * aspect;
            float sy = orthographic ? orthographicSize : sx / aspect;
            return new Vector3((p.x / sx + 1f) * 0.5f * Screen.width, (p.y / sy + 1f) * 0.5f * Screen.height, p.z);
        }
    }
}
