// Stand-in for UnityEngine.Renderer, MeshRenderer and LineRenderer: nothing is drawn, the state is kept.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material shared;

        public bool enabled { get; set; } = true;

        // As in Unity, getting the material gives this renderer's own instance: the first get makes
        // one (a copy of the material that was set, or a new one), so changing it leaves the
        // material that was set, and other renderers using it, alone. Setting assigns as is.
        public Material material
        {
            get
            {
                if (shared == null || !ReferenceEquals(shared.Owner, this))
                {
                    Material instance = shared == null ? new Material() : new Material(shared);
                    instance.name = (shared == null ? "Default-Material" : shared.name) + " (Instance)";
                    instance.Owner = this;
                    shared = instance;
                }
                return shared;
            }
            set
            {
                shared = value;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        public int positionCount { get; set; }
    }
}
