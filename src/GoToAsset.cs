/*
 * Asks for a route in two popup steps: GetRoute prompts for a start scene ARDIID prefilled with
 * the current scene, GetStartScene stores it and raises a flag, and the next Update reopens the
 * popup for the target asset, whose handler calls GeneratePath with both numbers.
 */
using UnityEngine;
using UnityEngine.UI;

public class GoToAsset : MonoBehaviour {
    public PopupTextEntry PopupText;
    public Scene360 Scene;
    public GameObject UI;

    int StartScene;
    int TargetAsset;

    bool TriggerGetEnd;

    public void Update()
    {
        if (TriggerGetEnd)
        {
            // Cleared first so the second prompt opens only once per accepted start scene.
            TriggerGetEnd = false;
            PopupText.TextHandler = GetTargetAsset;
            PopupText.PopupAt(-900, 50, PopupTextEntry.AppearOnSide.left, gameObject, "Enter the ARDIID of the Target Asset:", string.Empty, false);
        }
    }

    public void GetRoute()
    {
        PopupText.TextHandler = GetStartScene;
        PopupText.EntryField.text = Scene.currentScene.ARDIID.ToString();
        PopupText.PopupAt(-900, 50, PopupTextEntry.AppearOnSide.left, gameObject, "Enter the ARDIID of the Starting Scene:", Scene.currentScene.ARDIID.ToString(), true);
    }

    public void GetStartScene(string Content)
    {
        try
        {
            StartScene = int.Parse(Content);
            TriggerGetEnd = true;
        }
        catch
        {
            Debug.LogError("Error, not a valid Scene ARDIID");
        }
    }

    public void GetTargetAsset(string Content)
    {
        try
        {
            TargetAsset = int.Parse(Content);
        }
        catch
        {
            Debug.LogError("Error, not a valid Asset ARDIID");
            // Returns here so an unparsable target never reaches GeneratePath.
            return;
        }

        Scene.GeneratePath(TargetAsset, StartScene);
    }
}
