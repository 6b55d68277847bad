using System.Xml;
using UnityEngine;

public class AR2DElement : MonoBehaviour {
    public int ActiveARDIID;
    public bool IsOpen = false;

    /// <summary>
    /// Opens the element: the asset's record is fetched and its name shown on this element.
    /// </summary>
    public void Refresh()
    {
        DataCore.GetCore().GetComponent<ARDIServer>().CallAPI("360/assets?idlist=" + ActiveARDIID, ShowAsset);
    }

    private void ShowAsset(string Reply)
    {
        XmlDocument Doc = new XmlDocument();
        Doc.XmlResolver = null;
        Doc.LoadXml(Reply);

        foreach (XmlNode n in Doc.GetElementsByTagName("asset"))
        {
            GetComponent<TextMesh>().text = n.InnerText;
            Debug.Log("Showing asset " + ActiveARDIID + ": " + n.InnerText);
        }

        gameObject.AddComponent<AROverlayInstance>();

        IsOpen = true;
    }
}
