/*
 * Data holder for a marker: its ARDIID, display objects, and an optional detail or link target.
 */
using UnityEngine;

public class Indicator : MonoBehaviour {
    public int ARDIID;
    public TextMesh IDName;
    public GameObject Title;
    public GameObject Background;
    public GameObject DetailBG;
    public bool HasDetail = false;
    public bool IsLink = false;
    public string LinksTo = string.Empty;
}
