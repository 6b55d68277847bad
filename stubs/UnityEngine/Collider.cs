// Stand-in for UnityEngine.Collider, MeshCollider and SphereCollider: shapes that Physics.Raycast can hit (world space, no scale).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;

        // World-space box around the collider.
        public abstract Bounds bounds { get; }

        // Distance along the ray (direction normalized) to where it hits this collider.
        internal abstract bool Hit(Vector3 origin, Vector3 direction, out float distance);

        internal Vector3 ToWorld(Vector3 local)
        {
            // Unity also applies the transform's scale; this stub uses only position and rotation.
            return transform.position + transform.rotation * local;
        }
    }

    // Hits its mesh's triangles from either side.
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// In this stub convex is stored but ignored, whereas in Unity a convex mesh collider is
        /// hit as its convex hull.
        /// </summary>
        public bool convex { get; set; }

        public override Bounds bounds
        {
            get
            {
                if (Object.IsNull(sharedMesh) || sharedMesh.verts.Length == 0)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                List<Vector3> world = new List<Vector3>();
                foreach (Vector3 v in sharedMesh.verts)
                {
                    world.Add(ToWorld(v));
                }
                return Bounds.Around(world);
            }
        }

        /// <summary>
        /// This stub counts triangles hit from either side, while Unity's raycasts skip back faces
        /// unless Physics.queriesHitBackfaces is set.
        /// </summary>
        internal override bool Hit(Vector3 origin, Vector3 direction, out float distance)
        {
            distance = float.PositiveInfinity;
            if (Object.IsNull(sharedMesh))
            {
                return false;
            }
            Vector3[] v = sharedMesh.verts;
            int[] t = sharedMesh.tris;
            bool hit = false;
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                if (t[i] < 0 || t[i + 1] < 0 || t[i + 2] < 0 || t[i] >= v.Length || t[i + 1] >= v.Length || t[i + 2] >= v.Length)
                {
                    continue;
                }
                float d;
                if (HitTriangle(origin, direction, ToWorld(v[t[i]]), ToWorld(v[t[i + 1]]), ToWorld(v[t[i + 2]]), out d) && d < distance)
                {
                    distance = d;
                    hit = true;
                }
            }
            return hit;
        }

        // Moller-Trumbore without back-face culling, in double precision.
        private static bool HitTriangle(Vector3 o, Vector3 d, Vector3 a, Vector3 b, Vector3 c, out float distance)
        {
            distance = 0f;
            double e1x = b.x - a.x, e1y = b.y - a.y, e1z = b.z - a.z;
            double e2x = c.x - a.x, e2y = c.y - a.y, e2z = c.z - a.z;
            double px = d.y * e2z - d.z * e2y, py = d.z * e2x - d.x * e2z, pz = d.x * e2y - d.y * e2x;
            double det = e1x * px + e1y * py + e1z * pz;
            if (Math.Abs(det) < 1e-12)
            {
                return false;
            }
            double inv = 1.0 / det;
            double tx = o.x - a.x, ty = o.y - a.y, tz = o.z - a.z;
            double u = (tx * px + ty * py + tz * pz) * inv;
            if (u < 0 || u > 1)
            {
                return false;
            }
            double qx = ty * e1z - tz * e1y, qy = tz * e1x - tx * e1z, qz = tx * e1y - ty * e1x;
            double v = (d.x * qx + d.y * qy + d.z * qz) * inv;
            if (v < 0 || u + v > 1)
            {
                return false;
            }
            double t = (e2x * qx + e2y * qy + e2z * qz) * inv;
            if (t < 0)
            {
                return false;
            }
            distance = (float)t;
            return true;
        }
    }

    // Hits where the ray enters the sphere, or, from inside, where it leaves.
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        public override Bounds bounds
        {
            get { return new Bounds(ToWorld(center), new Vector3(2f * radius, 2f * radius, 2f * radius)); }
        }

        internal override bool Hit(Vector3 origin, Vector3 direction, out float distance)
        {
            distance = 0f;
            Vector3 c = ToWorld(center);
            double mx = origin.x - c.x, my = origin.y - c.y, mz = origin.z - c.z;
            double b = mx * direction.x + my * direction.y + mz * direction.z;
            double cc = mx * mx + my * my + mz * mz - (double)radius * radius;
            double disc = b * b - cc;
            if (disc < 0)
            {
                return false;
            }
            double root = Math.Sqrt(disc);
            // In this stub a ray starting inside the sphere hits where it leaves, whereas a Unity
            // raycast that starts inside a collider does not hit it.
            double t = cc > 0 ? -b - root : -b + root;
            if (t < 0)
            {
                return false;
            }
            distance = (float)t;
            return true;
        }
    }
}
