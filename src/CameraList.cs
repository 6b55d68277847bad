/*
 * Asks the server which scenes view an asset and rebuilds a list of buttons from the reply. Each
 * button is an activated copy of the inactive template, filled from one scene element.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

public class CameraList : MonoBehaviour {
    public Scene360 Viewer;
    public CameraSelectButton ButtonTemplate;
    public GameObject ParentUI;

    private List<GameObject> Buttons = new List<GameObject>();

    /// <summary>
    /// Lists a button for each scene that views the asset, replacing the earlier list.
    /// </summary>
    public void FindCamerasFor(int AssetID)
    {
        // %23 is the URL-encoded '#', so asset 42 sends the query "#42".
        DataCore.GetCore().GetComponent<ARDIServer>().CallAPI("360/camerasearch?version=2&query=%23" + AssetID, ShowCameras);
    }

    private void ShowCameras(string Reply)
    {
        // The previous reply's buttons are destroyed first, so repeated searches do not stack
        // lists.
        foreach (GameObject B in Buttons)
            Destroy(B);
        Buttons.Clear();

        XmlDocument Doc = new XmlDocument();
        Doc.XmlResolver = null;
        Doc.LoadXml(Reply);

        foreach (XmlNode n in Doc.GetElementsByTagName("scene"))
        {
            CameraSelectButton CB = Instantiate(ButtonTemplate);
            CB.transform.parent = transform;
            CB.Viewer = Viewer;
            // Each scene element needs id, lookatid and name children. A missing or non-numeric
            // one throws, and only the buttons made before it stay listed.
            CB.SceneNumber = int.Parse(n["id"].InnerText);
            CB.LookAtID = int.Parse(n["lookatid"].InnerText);
            CB.ParentUI = ParentUI;
            CB.Specific = true;
            CB.CL = this;
            CB.GetComponentInChildren<Text>(true).text = n["name"].InnerText;
            CB.gameObject.SetActive(true);
            Buttons.Add(CB.gameObject);
        }
    }
}
