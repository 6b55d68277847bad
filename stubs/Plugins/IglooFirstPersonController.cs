// Stand-in for the immersive-display toolkit's first-person controller: a device integration, not rebuilt; a plain component whose transform gives the view direction.
using UnityEngine;

public class IglooFirstPersonController : MonoBehaviour
{
}
