// Stand-in for the immersive-display toolkit's camera rig builder: a device integration, not rebuilt; it only holds the chosen camera type.
using UnityEngine;

public class IglooCameraCreator : MonoBehaviour
{
    public enum CameraType { Cylinder, Box }

    public CameraType defaultCamera = CameraType.Cylinder;
}
