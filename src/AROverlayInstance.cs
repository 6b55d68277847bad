using UnityEngine;

/// <summary>
/// Marks an indicator whose AR2DElement is open, so Scene360 shows no hover title over it.
/// </summary>
public class AROverlayInstance : MonoBehaviour {
}
