// Stand-in for UnityEngine.TextMesh: 3D text that is never drawn, only its text kept.
namespace UnityEngine
{
    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }
}
