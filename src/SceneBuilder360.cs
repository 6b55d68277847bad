/*
 * Loads the scene list whenever the server address is first set or changes, and parses each scene
 * element into a Scene360.Scene. It then picks the first scene to show: the first one that views
 * the viewer's FirstAssetID when that is set, else the list's first. The parsed list waits in
 * NewScenes, so the viewer's Scenes and FirstScene are assigned together in ShowScenes. Update
 * reads Srv, so Start must run before it.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

public class SceneBuilder360 : MonoBehaviour {
    public Scene360 Viewer;

    private ARDIServer Srv;
    private string LoadedFrom = string.Empty;
    private List<Scene360.Scene> NewScenes;

    void Start()
    {
        if (Viewer == null)
            Viewer = GetComponent<Scene360>();
        // DataCore's Awake must already have run, or GetCore has no core object to return.
        Srv = DataCore.GetCore().GetComponent<ARDIServer>();
    }

    void Update()
    {
        // The scene list is fetched once the server is known, and again if it changes.
        if (Srv.WebURL != string.Empty && Srv.WebURL != LoadedFrom)
        {
            // LoadedFrom is recorded before the reply arrives, so the frames spent waiting do not
            // send the request again.
            LoadedFrom = Srv.WebURL;
            Srv.CallAPI("360/scenes", ReceiveScenes);
        }
    }

    private void ReceiveScenes(string Reply)
    {
        XmlDocument Doc = new XmlDocument();
        Doc.XmlResolver = null;
        Doc.LoadXml(Reply);

        NewScenes = new List<Scene360.Scene>();
        foreach (XmlNode n in Doc.GetElementsByTagName("scene"))
        {
            Scene360.Scene S = new Scene360.Scene();
            // Every scene needs the id, name, texture, pano, x, y, z and north attributes. A
            // missing one throws, and the viewer's scene list is left as it was.
            S.ARDIID = int.Parse(n.Attributes["id"].Value);
            S.Name = n.Attributes["name"].Value;
            S.TextureName = n.Attributes["texture"].Value;
            S.SceneName = n.Attributes["pano"].Value;
            S.Location = new Vector3(Number(n, "x"), Number(n, "y"), Number(n, "z"));
            S.NorthOffset = Number(n, "north");
            NewScenes.Add(S);
            Debug.Log("Scene " + S.ARDIID + ": " + S.Name);
        }

        // A FirstAssetID of -1 means no asset was asked for.
        if (Viewer.FirstAssetID != -1)
        {
            Srv.CallAPI("360/camerasearch?version=2&query=%23" + Viewer.FirstAssetID, ReceiveFirstCamera);
        }
        else
        {
            ShowScenes(-1);
        }
    }

    private void ReceiveFirstCamera(string Reply)
    {
        XmlDocument Doc = new XmlDocument();
        Doc.XmlResolver = null;
        Doc.LoadXml(Reply);

        int First = -1;
        // Only the first id element in the reply is used. A reply with no id elements leaves First
        // at -1, so ShowScenes falls back to the list's first scene.
        foreach (XmlNode n in Doc.GetElementsByTagName("id"))
        {
            First = int.Parse(n.InnerText);
            break;
        }
        ShowScenes(First);
    }

    /// <summary>
    /// The first scene is the one given, else the list's first.
    /// </summary>
    private void ShowScenes(int First)
    {
        Viewer.Scenes = NewScenes;
        // For example, First = -1 with scenes whose ARDIIDs are 7 and 9 gives 7. An empty list
        // leaves FirstScene at -1.
        if (First == -1 && NewScenes.Count > 0)
            First = NewScenes[0].ARDIID;
        Viewer.FirstScene = First;
    }

    private static float Number(XmlNode n, string Attribute)
    {
        // The invariant culture reads "1.5" as one and a half whatever the machine's locale.
        return float.Parse(n.Attributes[Attribute].Value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Returns the straight distance between the two scenes' locations, so (0,0,0) to (3,4,0) gives
    /// 5. Either scene being null gives 0.
    /// </summary>
    public static float GetTransitionWalk(Scene360.Scene From, Scene360.Scene To)
    {
        if (From == null || To == null)
            return 0;
        return Vector3.Distance(From.Location, To.Location);
    }
}
