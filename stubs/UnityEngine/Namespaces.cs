// Stand-in for UnityEngine.Networking and UnityEngine.SceneManagement: imported by the scripts, nothing in them used.
namespace UnityEngine.Networking
{
}

namespace UnityEngine.SceneManagement
{
}
