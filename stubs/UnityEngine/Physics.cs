// Stand-in for UnityEngine.Physics: ray casts against the enabled colliders on active objects.
using System;

namespace UnityEngine
{
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, float.PositiveInfinity, -1);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray, out hitInfo, maxDistance, -1);
        }

        // The nearest hit within maxDistance on an object whose layer is in layerMask (-1: every layer).
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 direction = ray.direction.normalized;
            if (direction == Vector3.zero)
            {
                return false;
            }
            bool found = false;
            float best = maxDistance;
            foreach (GameObject g in Player.Objects(true))
            {
                if ((layerMask & (1 << g.layer)) == 0)
                {
                    continue;
                }
                foreach (Component c in g.components)
                {
                    Collider col = c as Collider;
                    float d;
                    if (col != null && col.enabled && col.Hit(ray.origin, direction, out d) && d <= best)
                    {
                        best = d;
                        found = true;
                        hitInfo.point = ray.origin + direction * d;
                        hitInfo.distance = d;
                        hitInfo.collider = col;
                    }
                }
            }
            return found;
        }
    }
}
