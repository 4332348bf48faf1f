// Stand-in for the Unity engine (UnityEngine): colliders as world boxes and Physics.Raycast against them.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        internal virtual Bounds WorldBounds()
        {
            Renderer renderer = gameObject.mComponents.Find(c => c is Renderer && Alive(c)) as Renderer;
            if (renderer != null)
                return renderer.bounds;
            Vector3 s = transform.lossyScale;
            return new Bounds(transform.position, new Vector3(System.Math.Abs(s.x), System.Math.Abs(s.y), System.Math.Abs(s.z)));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds WorldBounds()
        {
            Vector3 s = transform.lossyScale, p = transform.position;
            return new Bounds(new Vector3(p.x + center.x * s.x, p.y + center.y * s.y, p.z + center.z * s.z),
                new Vector3(System.Math.Abs(size.x * s.x), System.Math.Abs(size.y * s.y), System.Math.Abs(size.z * s.z)));
        }
    }

    public class MeshCollider : Collider { }

    public static class Physics
    {
        /// <summary>
        /// Only hitInfo.transform is set here; Unity also fills point, normal, distance and
        /// collider.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float nearest = float.MaxValue;
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                if (!collider.enabled || !collider.gameObject.activeInHierarchy)
                    continue;
                if (Hit(ray, collider.WorldBounds(), out float distance) && distance < nearest)
                {
                    nearest = distance;
                    hitInfo.transform = collider.transform;
                }
            }
            return nearest < float.MaxValue;
        }

        static float Axis(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;

        // Slab test of the ray (t >= 0) against an axis-aligned box.
        static bool Hit(Ray ray, Bounds box, out float distance)
        {
            // A ray starting inside a box hits it at distance 0 here; Unity does not detect a
            // collider that contains the ray's origin.
            float tMin = 0, tMax = float.MaxValue;
            distance = 0;
            for (int i = 0; i < 3; i++)
            {
                float o = Axis(ray.origin, i), d = Axis(ray.direction, i);
                float min = Axis(box.center, i) - Axis(box.extents, i), max = Axis(box.center, i) + Axis(box.extents, i);
                if (System.Math.Abs(d) < 1e-9f)
                {
                    if (o < min || o > max)
                        return false;
                    continue;
                }
                float t1 = (min - o) / d, t2 = (max - o) / d;
                tMin = System.Math.Max(tMin, System.Math.Min(t1, t2));
                tMax = System.Math.Min(tMax, System.Math.Max(t1, t2));
                if (tMin > tMax)
                    return false;
            }
            distance = tMin;
            return true;
        }
    }
}
