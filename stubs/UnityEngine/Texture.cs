// Stand-in for UnityEngine.Texture: the base of textures, with their size.
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }
}
