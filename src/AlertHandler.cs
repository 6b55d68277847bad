/*
 * Fetches the server's alerts and logs each alert element as a warning, together with its asset
 * attribute.
 */
using System.Xml;
using UnityEngine;

public class AlertHandler : MonoBehaviour {

    public void GenerateAlerts()
    {
        DataCore.GetCore().GetComponent<ARDIServer>().CallAPI("360/alerts", ShowAlerts);
    }

    private void ShowAlerts(string Reply)
    {
        XmlDocument Doc = new XmlDocument();
        Doc.XmlResolver = null;
        Doc.LoadXml(Reply);

        foreach (XmlNode n in Doc.GetElementsByTagName("alert"))
        {
            // An alert with no asset attribute throws here, and the alerts after it are not
            // logged.
            Debug.LogWarning("Alert on asset " + n.Attributes["asset"].Value + ": " + n.InnerText);
        }
    }
}
