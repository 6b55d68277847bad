using UnityEngine;

public class DataCore : MonoBehaviour {
    private static DataCore Core;

    void Awake()
    {
        Core = this;
    }

    /// <summary>
    /// The core object holds the shared services (ARDIServer, AlertHandler, SearchIndex).
    /// </summary>
    public static GameObject GetCore()
    {
        return Core.gameObject;
    }
}
