// The start: plays Unity's part, building what the viewer's Unity scene holds and running the stand-in's frame loop.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Main does not use the viewer that BuildScene returns; it only needs the objects BuildScene
/// creates.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        BuildScene();
        Player.Run();
    }

    /// <summary>
    /// Creates and wires the scene's objects as the scene file would; gives the viewer.
    /// </summary>
    public static Scene360 BuildScene()
    {
        // ARDIServer, AlertHandler and SearchIndex must sit on the same object as DataCore,
        // because other code reaches them through DataCore.GetCore().GetComponent<...>().
        GameObject Core = new GameObject("Core");
        Core.AddComponent<DataCore>();
        Core.AddComponent<ARDIServer>();
        Core.AddComponent<AlertHandler>();
        SearchIndex Search = Core.AddComponent<SearchIndex>();

        GameObject Base = new GameObject("Base");
        GameObject CameraObject = new GameObject("Main Camera");
        // Camera.main is the first enabled camera on an active object tagged MainCamera. The Igloo
        // camera below has the same tag but is left inactive, so this camera is the one found.
        CameraObject.tag = "MainCamera";
        CameraObject.transform.parent = Base.transform;
        CameraObject.AddComponent<Camera>();
        CameraObject.AddComponent<AudioListener>();
        MouseMovement Mouse = CameraObject.AddComponent<MouseMovement>();
        BlurControl Blur = CameraObject.AddComponent<BlurControl>();
        CameraObject.AddComponent<SharedProperty>().Name = "View";

        GameObject Sphere = new GameObject("Sphere");
        Sphere.transform.parent = Base.transform;
        Sphere.AddComponent<MeshRenderer>();
        // SphereCollider.Hit takes the exit point for a ray that starts inside the sphere. So if
        // the camera and the sphere share a position, a ray from the camera reaches the panorama's
        // inside at distance 5 in any direction.
        Sphere.AddComponent<SphereCollider>().radius = 5;
        Sphere.AddComponent<SharedProperty>().Name = "Panorama";

        // The indicator template is deactivated at the end of this block, so the template itself
        // is never shown. The viewer receives it as ObjectIndicator.
        GameObject Template = new GameObject("Indicator");
        Indicator Ind = Template.AddComponent<Indicator>();
        Template.AddComponent<LineRenderer>();
        GameObject Detail = Child(Template, "Detail");
        Ind.Title = Child(Detail, "Title");
        // IDName is the TextMesh on the Title child, not a separate object.
        Ind.IDName = Ind.Title.AddComponent<TextMesh>();
        Ind.Background = Child(Detail, "Background");
        Ind.DetailBG = Child(Detail, "DetailBG");
        Ind.DetailBG.AddComponent<MeshRenderer>();
        // DetailText is assigned to no field; it can only be reached as the child of DetailBG.
        Child(Ind.DetailBG, "DetailText").AddComponent<TextMesh>();
        GameObject AR2D = Child(Detail, "AR2D");
        // AR2DElement.ShowAsset writes the asset's name through GetComponent<TextMesh>() on its
        // own object, so this TextMesh must be on AR2D itself.
        AR2D.AddComponent<TextMesh>();
        AR2D.AddComponent<AR2DElement>().enabled = false;
        Template.SetActive(false);

        GameObject AssetSelectionUI = new GameObject("AssetSelectionUI");
        GameObject SkipPathBtn = new GameObject("SkipPathBtn");
        // The skip button and loading icon start hidden.
        SkipPathBtn.SetActive(false);
        GameObject LoadingIcon = new GameObject("LoadingIcon");
        LoadingIcon.SetActive(false);
        GameObject FailureIcon = new GameObject("FailureIcon");
        // The stub Animator only records each trigger set on the failure icon.
        FailureIcon.AddComponent<Animator>();

        GameObject Popup = new GameObject("PopupTextEntry");
        PopupTextEntry PopupText = Popup.AddComponent<PopupTextEntry>();
        // PopupAt writes both Prompt and EntryField, so both must be assigned before the popup is
        // used. PopupAt then activates the popup, and Submit hides it again.
        PopupText.Prompt = Child(Popup, "Prompt").AddComponent<Text>();
        PopupText.EntryField = Child(Popup, "EntryField").AddComponent<InputField>();
        Popup.SetActive(false);

        new GameObject("EventSystem").AddComponent<EventSystem>();

        GameObject IglooCamera = new GameObject("Igloo");
        IglooCamera.tag = "MainCamera";
        IglooCamera.AddComponent<Camera>();
        IglooCamera.AddComponent<IglooCameraCreator>();
        // Keeping the igloo camera inactive leaves Camera.main on the default camera described
        // above.
        IglooCamera.SetActive(false);
        IglooFirstPersonController Igloo = new GameObject("IglooController").AddComponent<IglooFirstPersonController>();

        GameObject ViewerObject = new GameObject("Viewer");
        Scene360 Viewer = ViewerObject.AddComponent<Scene360>();
        Viewer.SceneSphere = Sphere;
        Viewer.ObjectIndicator = Template;
        Viewer.BlurManager = Blur;
        Viewer.MouseMovementHandler = Mouse;
        Viewer.LoadingIcon = LoadingIcon;
        Viewer.FailureIcon = FailureIcon;
        // This is a layer mask with only bit 8 set (value 256), so it selects layer 8 alone.
        Viewer.LinkLayer = 1 << 8;
        Viewer.SkipPathBtn = SkipPathBtn;
        // Both lists start empty. SceneBuilder360.ShowScenes replaces Scenes once the server's
        // scene list arrives.
        Viewer.Scenes = new List<Scene360.Scene>();
        Viewer.Path = new List<Scene360.PathNode>();
        Viewer.AssetMaterial = new Material();
        Viewer.NavMaterial = new Material();
        Viewer.DefaultCamera = CameraObject.GetComponent<Camera>();
        Viewer.IglooCameras = new GameObject[] { IglooCamera };
        Viewer.IglooController = Igloo;
        ViewerObject.AddComponent<VEWebComms>().Viewer = Viewer;
        LocalIPCServer IPC = ViewerObject.AddComponent<LocalIPCServer>();
        IPC.AssetSelectionUI = AssetSelectionUI;
        IPC.BaseObject = Base;
        IPC.Scene = Viewer;
        // Assigning Viewer here matters less because it is optional: SceneBuilder360.Start falls
        // back to GetComponent<Scene360>(), which finds this same viewer on this object.
        ViewerObject.AddComponent<SceneBuilder360>().Viewer = Viewer;
        // Without a viewer, SearchIndex.Reload clears the index and leaves it empty.
        Search.Viewer = Viewer;

        GoToAsset Go = new GameObject("GoToAsset").AddComponent<GoToAsset>();
        Go.PopupText = PopupText;
        Go.Scene = Viewer;
        Go.UI = AssetSelectionUI;

        GameObject ListObject = new GameObject("CameraList");
        CameraList List = ListObject.AddComponent<CameraList>();
        List.Viewer = Viewer;
        List.ParentUI = ListObject;
        // The list is dragged by the user: Unity's drag trigger calls OnDrag and EndDrag.
        ListObject.AddComponent<MouseLock>().MM = Mouse;
        GameObject Button = Child(ListObject, "CameraButton");
        // CameraList.ShowCameras instantiates copies of this button and activates each one. The
        // inactive Label is still found, because GetComponentInChildren<Text>(true) includes
        // inactive children.
        List.ButtonTemplate = Button.AddComponent<CameraSelectButton>();
        Child(Button, "Label").AddComponent<Text>();
        Button.SetActive(false);

        return Viewer;
    }

    /// <summary>
    /// Creates a named object placed under Parent, so that code which searches the hierarchy can
    /// find it.
    /// </summary>
    private static GameObject Child(GameObject Parent, string Name)
    {
        GameObject G = new GameObject(Name);
        G.transform.parent = Parent.transform;
        return G;
    }
}
