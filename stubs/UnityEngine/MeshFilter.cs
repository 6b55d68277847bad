// Stand-in for UnityEngine.MeshFilter: holds a Mesh (mesh and sharedMesh are the same one here).
using System;

namespace UnityEngine
{
    public class MeshFilter : Component
    {
        private Mesh m_Mesh;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }

        public Mesh mesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }
    }
}
