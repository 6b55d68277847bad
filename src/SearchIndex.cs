/*
 * Indexes the indicators of the viewer's current scene so they can be looked up by their ARDI ID.
 * The index is a snapshot and changes only when Reload is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class SearchIndex : MonoBehaviour {
    public class SearchResult
    {
        public int ARDIID;
        public string Name;
        public GameObject Target;
    }

    public Scene360 Viewer;

    private List<SearchResult> Entries = new List<SearchResult>();

    /// <summary>
    /// Indexes the indicators of the scene the viewer has loaded.
    /// </summary>
    public void Reload()
    {
        Entries.Clear();
        // With no viewer or no loaded scene, the index is left empty.
        if (Viewer == null || Viewer.currentScene == null)
            return;

        foreach (Scene360.HotSpot spot in Viewer.currentScene.hotspots)
        {
            if (spot.Indicator == null)
                continue;

            // Each indicator object is expected to carry an Indicator component.
            Indicator Ind = spot.Indicator.GetComponent<Indicator>();
            SearchResult R = new SearchResult();
            R.ARDIID = Ind.ARDIID;
            R.Name = spot.Indicator.name;
            R.Target = spot.Indicator;
            Entries.Add(R);
        }
    }

    public SearchResult[] SearchForID(int ID)
    {
        // Returns every entry with that ID, so repeated IDs give several results. No match gives
        // an empty array.
        return Entries.FindAll(x => x.ARDIID == ID).ToArray();
    }
}
