using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class ScriptSystem2 : MonoBehaviour {
    public string ScriptName;

    private List<XmlNode> Steps = new List<XmlNode>();
    private bool Hold = false;

    /// <summary>
    /// Parses the script at once, so a malformed one throws to the caller, then runs its steps
    /// in order, one each frame, on the host.
    /// </summary>
    public static ScriptSystem2 Run(GameObject Host, string Script, string Name)
    {
        XmlDocument Doc = new XmlDocument();
        Doc.XmlResolver = null;
        Doc.LoadXml(Script);

        ScriptSystem2 S = Host.AddComponent<ScriptSystem2>();
        S.ScriptName = Name;
        foreach (XmlNode n in Doc.DocumentElement.ChildNodes)
        {
            if (n.NodeType == XmlNodeType.Element)
                S.Steps.Add(n);
        }
        return S;
    }

    void Update()
    {
        if (Steps.Count == 0)
        {
            if (!Hold)
                Destroy(this);
            return;
        }

        XmlNode Step = Steps[0];
        if (Step.Name == "scriptperspective")
        {
            // The target may not be loaded yet: the step waits for it.
            if (!LookAt(Step.Attributes["target"].Value))
                return;
        }
        else if (Step.Name == "hold")
        {
            Hold = true;
        }
        else
        {
            Debug.LogWarning("Script step " + Step.Name + " is not supported, skipped");
        }
        Steps.RemoveAt(0);
    }

    private bool LookAt(string Target)
    {
        GameObject G = VEAssetHierarchy.Find(Target, null);
        if (G == null)
            return false;

        Vector3 Point = G.transform.position;
        Collider C = G.GetComponent<Collider>();
        if (C != null)
            Point = C.bounds.center;

        // The view is turned through the viewer's handler, as Scene360.LookAtAsset does: in igloo
        // mode Camera.main is the igloo camera, which has no MouseMovement.
        MouseMovement Handler = GetComponent<Scene360>().MouseMovementHandler;
        Handler.RotateTo(Quaternion.LookRotation((Point - Handler.transform.position).normalized, Vector3.up));
        return true;
    }
}
