// Stand-in for UnityEngine.AudioListener: hears nothing, only enabled.
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
    }
}
