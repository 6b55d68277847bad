using UnityEngine;

public class VEAssetHierarchy {

    /// <summary>
    /// "*Name" finds an active object of that name anywhere. Otherwise Path is a "/" path below
    /// Root, or from the scene's roots when Root is null.
    /// </summary>
    public static GameObject Find(string Path, GameObject Root)
    {
        if (Path.StartsWith("*"))
            return GameObject.Find(Path.Substring(1));

        if (Root == null)
            return GameObject.Find("/" + Path);

        Transform T = Root.transform.Find(Path);
        if (T == null)
            return null;
        return T.gameObject;
    }
}
