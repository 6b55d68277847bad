/*
 * Click handler for a camera entry: in search mode it routes the viewer from its current scene to
 * the target, otherwise it lists cameras for a non-specific target or jumps straight to the scene,
 * hiding the parent UI when the viewer takes over.
 */
using UnityEngine;

public class CameraSelectButton : MonoBehaviour {
    public Scene360 Viewer;
    public int SceneNumber;
    public int LookAtID = -1;
    public GameObject ParentUI;
    public bool SearchMode = false;
    public bool Specific = true;
    public CameraList CL;

    public void ClickIt()
    {
        if (SearchMode)
        {
            if (LookAtID == -1) { LookAtID = SceneNumber; }

            Viewer.enabled = true;            
            Viewer.GeneratePath(LookAtID, Viewer.currentScene.ARDIID);
            ParentUI.SetActive(false);
        }
        else
        {
            if (LookAtID != -1 && !Specific)
            {
                CL.FindCamerasFor(LookAtID);
            }
            else
            {
                Viewer.enabled = true;
                Viewer.NoMovement();
                Viewer.MoveToScene(SceneNumber, LookAtID, false);
                ParentUI.SetActive(false);
            }
        }
    }
}
