// Stand-in for Unity's physics queries and camera: box colliders in their objects' transforms, ray
// casts, sphere overlaps, and a perspective camera that maps the world to screen pixels.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1, 1, 1);
        public Vector3 center;

        Vector3 HalfExtents
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return new Vector3(Math.Abs(size.x * scale.x) / 2, Math.Abs(size.y * scale.y) / 2, Math.Abs(size.z * scale.z) / 2);
            }
        }

        // A world point in the box's own axes, measured from its centre.
        Vector3 ToLocal(Vector3 point)
        {
            return Quaternion.Inverse(transform.rotation) * (point - transform.TransformPoint(center));
        }

        /// <summary>
        /// The distance along the ray to the box, or -1 when the ray misses it.
        /// </summary>
        internal float Intersect(Ray ray)
        {
            Vector3 origin = ToLocal(ray.origin);
            Vector3 direction = Quaternion.Inverse(transform.rotation) * ray.direction;
            Vector3 half = HalfExtents;
            float near = 0, far = float.MaxValue;
            float[] o = { origin.x, origin.y, origin.z }, d = { direction.x, direction.y, direction.z }, h = { half.x, half.y, half.z };
            for (int axis = 0; axis < 3; axis++)
            {
                if (Math.Abs(d[axis]) < 1e-9)
                {
                    if (Math.Abs(o[axis]) > h[axis])
                    {
                        return -1;
                    }
                    continue;
                }
                float t1 = (-h[axis] - o[axis]) / d[axis], t2 = (h[axis] - o[axis]) / d[axis];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            // A ray that starts inside the box hits it at distance 0; Unity's Raycast does not
            // detect a collider that contains the ray's origin.
            return near <= far ? near : -1;
        }

        internal float DistanceTo(Vector3 point)
        {
            Vector3 local = ToLocal(point), half = HalfExtents;
            var outside = new Vector3(Math.Max(Math.Abs(local.x) - half.x, 0), Math.Max(Math.Abs(local.y) - half.y, 0), Math.Max(Math.Abs(local.z) - half.z, 0));
            return outside.magnitude;
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
    }

    public struct RaycastHit
    {
        public Transform transform;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            var hits = Player.Find(typeof(BoxCollider)).Cast<BoxCollider>()
                .Select(box => new { box, distance = box.Intersect(ray) })
                .Where(hit => hit.distance >= 0)
                .OrderBy(hit => hit.distance)
                .ToList();
            if (hits.Count == 0)
            {
                return false;
            }
            hitInfo.transform = hits[0].box.transform;
            return true;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return Player.Find(typeof(BoxCollider)).Cast<BoxCollider>().Where(box => box.DistanceTo(position) <= radius).ToArray();
        }
    }

    /// <summary>
    /// A perspective camera with a vertical field of view of 60 degrees and the screen's aspect.
    /// </summary>
    public class Camera : Behaviour
    {
        const float HalfFieldOfView = 30f * (float)Math.PI / 180f;

        /// <summary>
        /// Gives the newest Camera in the scene, whatever its tag and even if it is disabled; Unity
        /// returns the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main { get { return FindObjectOfType<Camera>(); } }

        float HalfHeight { get { return (float)Math.Tan(HalfFieldOfView); } }

        float HalfWidth { get { return HalfHeight * Screen.width / Screen.height; } }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 view = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(
                (view.x / (view.z * HalfWidth) + 1) / 2 * Screen.width,
                (view.y / (view.z * HalfHeight) + 1) / 2 * Screen.height,
                view.z);
        }

        // The view direction through a screen point, at depth 1.
        Vector3 ViewDirection(Vector3 screenPoint)
        {
            return new Vector3((screenPoint.x / Screen.width * 2 - 1) * HalfWidth, (screenPoint.y / Screen.height * 2 - 1) * HalfHeight, 1);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return transform.position + transform.rotation * (ViewDirection(position) * position.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(transform.position, transform.rotation * ViewDirection(position));
        }
    }
}
