// Stand-in for UnityEngine.Mesh: vertices, triangles and local bounds (nothing is drawn, so no normals or tangents).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        internal Vector3[] verts = new Vector3[0];
        internal int[] tris = new int[0];
        private Bounds localBounds;

        public Vector3[] vertices
        {
            get { return (Vector3[])verts.Clone(); }
            set { verts = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        // As in Unity, assigning triangles recalculates the bounds.
        public int[] triangles
        {
            get { return (int[])tris.Clone(); }
            set
            {
                tris = value == null ? new int[0] : (int[])value.Clone();
                RecalculateBounds();
            }
        }

        public Bounds bounds
        {
            get { return localBounds; }
        }

        public void SetVertices(List<Vector3> inVertices)
        {
            verts = inVertices.ToArray();
        }

        // One submesh only: the index is ignored.
        public void SetTriangles(int[] triangles, int submesh)
        {
            this.triangles = triangles;
        }

        public void RecalculateBounds()
        {
            localBounds = Bounds.Around(verts);
        }

        // Nothing is drawn here, so there are no normals to compute.
        public void RecalculateNormals()
        {
        }

        // Nothing is drawn here, so there are no tangents to compute.
        public void RecalculateTangents()
        {
        }
    }
}
