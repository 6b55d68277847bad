/*
 * Shows a 360-degree panorama viewer. Each scene is downloaded as an image plus an XML
 * description, the image is mapped onto a sphere, and each XML hotspot polygon becomes a clickable
 * mesh around the viewer. PreloadScene starts FetchTexture and FetchPano, and whichever finishes
 * second calls LoadScene; LoadScene then parses with LoadFile, builds meshes with GenerateOutlines
 * and asks the server for asset titles through ConnectHotspotsToARDI and DownloadAssetInfo. Update
 * runs a per-frame state machine keyed on the blur state: it swaps scenes while the view is
 * blurred, steps through the Path list built by CreatePath, and handles hover and click on
 * indicators. LoadingScene, currentScene, nextScene and LookAtAssetID are shared by the coroutines
 * and Update, so the order in which downloads and blur states finish decides what is shown.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Text;
using System.Globalization;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class Scene360 : MonoBehaviour
{
    /// <summary>
    /// Starts as Camera.main. In igloo mode Start replaces it with a camera from IglooCameras, and
    /// Update uses it for the mouse ray and for snapping to an asset.
    /// </summary>
    private Camera mainCam;

    private int NextSceneAssetID = -1;
    /// <summary>
    /// Shared by the raycasts in GenerateOutlines and Update. The mouse-up branch reads the
    /// collider bounds that this frame's hover raycast left in rh.
    /// </summary>
    private Ray ray;
    private RaycastHit rh;

    /// <summary>
    /// Receives the panorama texture. LoadScene resets its rotation to InitialSphereRotation and
    /// LoadFile then rotates it by the new scene's level corrections.
    /// </summary>
    public GameObject SceneSphere;
    public LineRenderer LR;

    public GameObject Marker;
    public GameObject ObjectIndicator;

    /// <summary>
    /// When true, picking rays come from this object's forward direction instead of from the mouse
    /// position.
    /// </summary>
    public bool VRMode = false;
    public BlurControl BlurManager;

    [Serializable]
    public class Scene
    {
        public String Name;
        public int ARDIID;
        public String Content = String.Empty;
        public Texture2D Tex;
        public String TextureName;
        public String SceneName;
        public float NorthOffset;
        public Vector3 Corrections = Vector3.zero;
        public Vector3 Location = Vector3.zero;

        public List<HotSpot> hotspots = new List<HotSpot>();

        /// <summary>
        /// Drops the texture at once and empties Content, so the next PreloadScene of this scene
        /// fetches both halves again.
        /// </summary>
        public void Clear()
        {
            hotspots.Clear();
            if (Tex != null)
            {
                DestroyImmediate(Tex);
            }
            Content = String.Empty;
            Tex = null;
        }
    }

    [Serializable]
    public class PathNode
    {
        public int Scene = -1;
        public int LookAtAssetID;
    }

    /// <summary>
    /// One region of a panorama. verts holds pan/tilt pairs in degrees read from the XML, positions
    /// holds the sphere hits for those directions, and Indicator is the object GenerateOutlines
    /// builds for the region. IDName is matched against the asset lookup attribute in
    /// DownloadAssetInfo.
    /// </summary>
    public class HotSpot
    {
        /// <summary>
        /// Style stays normal only until a title element is read. A title of "arrow" gives arrow,
        /// and any other title gives sign with the text kept.
        /// </summary>
        public enum HotSpotStyle { normal, arrow, sign }
        public List<Vector2> verts;
        public List<Vector3> positions = new List<Vector3>();

        public GameObject Indicator;

        public HotSpotStyle Style;

        public string Title = string.Empty;
        public string Description = string.Empty;

        public string IDName;
        public bool IsLink;
        public string LinksTo = String.Empty;


    }

    /// <summary>
    /// LoadingNextScene is true from a transition request until LoadScene finishes.
    /// ShowingNextScene is set once the blurred view has started preloading and is cleared after
    /// the blur has gone back to None.
    /// </summary>
    private bool LoadingNextScene = false;
    private bool ShowingNextScene = false;
    private Scene nextScene;
    private GameObject NextSceneTarget;
    /// <summary>
    /// Set by MoveToScene and consumed by LookAtAsset, which then activates the asset it turned to.
    /// </summary>
    private bool ActivateOnLook = false;

    public bool AlertsEnabled = true;

    public AlertHandler AlertManager;

    public MouseMovement MouseMovementHandler;

    public GameObject LoadingIcon;
    public GameObject FailureIcon;

    public LayerMask LinkLayer;

    public GameObject SkipPathBtn;

    /// <summary>
    /// Captured in Start so each LoadScene can undo the previous scene's correction rotation before
    /// applying the next one.
    /// </summary>
    Quaternion InitialSphereRotation;

    public List<Scene> Scenes;

    public GameObject SelectedObject;

    /// <summary>
    /// Result slot for RequestCamera, because a coroutine cannot return a value. Any negative value
    /// means no scene was found for the asset.
    /// </summary>
    private int EndScene = -1;

    public Scene currentScene;

    /// <summary>
    /// Set at the end of DownloadAssetInfo. Update waits for it before turning to FirstAssetID,
    /// because the asset ids on indicators are assigned only there.
    /// </summary>
    private bool InfoDownloadComplete;
    /// <summary>
    /// x is the maximum tilt and y the minimum. LoadFile overwrites them from the tilt element.
    /// </summary>
    private Vector2 TiltLimit = new Vector2(90, -90);

    [NonSerialized]
    public int FirstScene = -1;
    /// <summary>
    /// Asset to face once a transition finishes; -1 means none.
    /// </summary>
    private int LookAtAssetID = -1;
    public int FirstAssetID = -1;
    public bool UseFirstSceneElement;


    /// <summary>
    /// GenerateOutlines turns this transform to aim its rays and puts it back to baseRot
    /// afterwards, so the rotation it had at start is kept.
    /// </summary>
    private Quaternion baseRot;

    public float MinIndicatorDistance = 2;
    /// <summary>
    /// Largest pointer travel, in pixels, between press and release for the release to count as a
    /// click.
    /// </summary>
    public float MoveThreshold = 3f;
    public float MoveCheck;


    /// <summary>
    /// Consumed from the front by Update, one step per transition or rotation. The last node
    /// carries the final look target.
    /// </summary>
    public List<PathNode> Path;
    public bool ExploringPath;

    /// <summary>
    /// Scene whose downloads are in flight. Both fetch coroutines write into whatever LoadingScene
    /// holds when their download ends.
    /// </summary>
    private Scene LoadingScene;
    private float PreviousNorthOffset;


    public Material AssetMaterial;
    public Material NavMaterial;

    public bool StartPathPaused = false;
    public bool PausePath;

    public enum SpecialCameraMode { none, normal, igloo, ggear, cardboard };
    public SpecialCameraMode ForceCameraMode = SpecialCameraMode.none;


    public SpecialCameraMode CameraMode = SpecialCameraMode.normal;
    public Camera DefaultCamera;
    public GameObject[] IglooCameras;
    private string IncomingPano = string.Empty;

    public float WalkAmount = 40;

    public IglooFirstPersonController IglooController;

    /// <summary>
    /// Mouse position at the last press, compared with the position at release to tell a click from
    /// a drag.
    /// </summary>
    private Vector3 TotalShiftComp;
    /// <summary>
    /// Guards the one-time load of FirstScene in Update.
    /// </summary>
    private bool LoadedAny;

    void Start()
    {
        // Captured before any scene correction is applied to the sphere.
        InitialSphereRotation = SceneSphere.transform.localRotation;

        if (Path == null)
        {
            Path = new List<PathNode>();
        }

        // Pixel count divided by MoveThreshold × 10000: 1920×1080 with a threshold of 3 gives
        // 69.12. Update recomputes the value every frame with its own divisor, so this figure
        // holds only until the first Update.
        MoveCheck = Screen.width * Screen.height / (MoveThreshold * 10000f);

        if (AlertManager == null)
        {
            // Falls back to the AlertHandler on the DataCore object when none is assigned.
            AlertManager = DataCore.GetCore().GetComponent<AlertHandler>();
        }

        mainCam = Camera.main;

        // "--igloo" anywhere on the command line forces igloo mode, whatever the inspector says.
        foreach(string s in System.Environment.GetCommandLineArgs())
        {
            if(s == "--igloo")
            {
                ForceCameraMode = SpecialCameraMode.igloo;
            }
        }



        // With ForceCameraMode left at none, the inspector's CameraMode is used.
        if (ForceCameraMode != SpecialCameraMode.none)
        {
            CameraMode = ForceCameraMode;
        }

        // Igloo mode turns on every igloo camera and disables the main camera and its
        // AudioListener.
        if (CameraMode == SpecialCameraMode.igloo)
        {
            foreach(GameObject g in IglooCameras)
            {
                g.SetActive(true);
            }

            mainCam.enabled = false;
            mainCam.gameObject.GetComponent<AudioListener>().enabled = false;

            // mainCam ends up as the last IglooCameras entry that carries a Camera. If none does,
            // it stays the disabled main camera.
            foreach(GameObject g in IglooCameras)
            {
                Camera c = g.GetComponent<Camera>();
                if(c != null)
                {
                    mainCam = c;
                }
            }
        }

        baseRot = transform.rotation;
    }

    /// <summary>
    /// Records the scene as LoadingScene and fetches only the missing halves. If both halves are
    /// already cached, it loads at once; otherwise the coroutine that completes the pair calls
    /// LoadScene. For example, with Tex cached and Content empty, only FetchPano runs, and it loads
    /// the scene when the text arrives.
    /// </summary>
    public void PreloadScene(Scene Sc)
    {
        LoadingScene = Sc;

        if (Sc.Tex == null)
            StartCoroutine(FetchTexture(Sc.TextureName));

        if (Sc.Content == string.Empty)
            StartCoroutine(FetchPano(Sc.SceneName));

        if (Sc.Tex != null && Sc.Content != string.Empty)
        {
            LoadScene(LoadingScene);
        }

    }

    /// <summary>
    /// Downloads the panorama image into LoadingScene.Tex and shows it on the sphere right away. On
    /// failure it rebuilds the current scene.
    /// </summary>
    private IEnumerator FetchTexture(string tex)
    {
        ARDIServer Srv = DataCore.GetCore().GetComponent<ARDIServer>();

        string URLToUse = Srv.WebURL;
        // A WebURL that contains /s/ is cut at that point; one without it gets /s/default
        // appended. The texture path is then appended to the result.
        int ps = URLToUse.IndexOf("/s/");

        if (ps != -1)
        {
            URLToUse = URLToUse.Substring(0, ps);
        }
        else
        {
            URLToUse = URLToUse + "/s/default";
        }

        Debug.Log("Downloading Texture from " + tex);

        WWW Fetcher = new WWW("http://" + URLToUse + tex);

        yield return Fetcher;

        // Waits one more frame after the download before reading the texture.
        yield return 0;


        Debug.Log("Got Image");

        if (string.IsNullOrEmpty(Fetcher.error))
        {
            LoadingScene.Tex = Fetcher.texture;
            MeshRenderer MR = SceneSphere.GetComponent<MeshRenderer>();

            MR.material.SetTexture("_MainTex", LoadingScene.Tex);
            MR.enabled = true;

            // Width and height are ints, so the ratio is divided as floats: a 4000x2048 image gives
            // 0.977 rather than 0.
            float Ratio = ((float)LoadingScene.Tex.width / LoadingScene.Tex.height) / 2;

            // U is scaled by -1, which mirrors the image horizontally, and V is scaled by Ratio
            // and offset by 1/Ratio. A 2:1 image has Ratio 1, which gives scale (-1, 1) and offset
            // (0, 1).
            MR.material.SetTextureOffset("_MainTex", new Vector3(0, 1f / Ratio));

            MR.material.SetTextureScale("_MainTex", new Vector3(-1, Ratio));

            // Loads only when the XML has already arrived. Otherwise FetchPano's completion does
            // the load.
            if (LoadingScene.Content != string.Empty)
            {
                LoadScene(LoadingScene);
            }
        }
        else
        {
            Debug.LogError("Couldn't access " + URLToUse + tex + " " + Fetcher.error);

            // A failed download ends the transition: the current scene is built and shown again.
            if (currentScene != null)
                LoadScene(currentScene);
        }
    }


    /// <summary>
    /// Downloads the scene's XML description into LoadingScene.Content, building the URL the same
    /// way as FetchTexture. It loads the scene if the image is already present.
    /// </summary>
    private IEnumerator FetchPano(string tex)
    {
        ARDIServer Srv = DataCore.GetCore().GetComponent<ARDIServer>();


        string URLToUse = Srv.WebURL;
        int ps = URLToUse.IndexOf("/s/");

        if (ps != -1)
        {
            URLToUse = URLToUse.Substring(0, ps);
        }
        else
        {
            URLToUse = URLToUse + "/s/default";
        }

        Debug.Log("Downloading P2VF From " + tex);

        WWW Fetcher = new WWW("http://" + URLToUse + tex);

        yield return Fetcher;
        Debug.Log("Got Pano");

        if (string.IsNullOrEmpty(Fetcher.error))
        {
            LoadingScene.Content = Fetcher.text;
            if (LoadingScene.Tex != null)
            {
                LoadScene(LoadingScene);
            }
        }
        else
        {
            Debug.LogError("Couldn't access " + URLToUse + tex);

            // A failed download ends the transition: the current scene is built and shown again.
            if (currentScene != null)
                LoadScene(currentScene);
        }
    }

    /// <summary>
    /// Replaces the shown scene: destroys the old indicators, parses and builds the new one, and
    /// starts the blur-out. Clearing LoadingNextScene here lets Update finish the transition once
    /// the blur reaches None.
    /// </summary>
    public void LoadScene(Scene newScene)
    {
        // The reset has to come before LoadFile, whose Rotate call is relative; otherwise
        // corrections from successive scenes would add up.
        SceneSphere.transform.localRotation = InitialSphereRotation;

        // When a failed download reloads the same scene, these are its own hotspots, and LoadFile
        // rebuilds them.
        if (currentScene != null)
        {
            foreach (HotSpot s in currentScene.hotspots)
            {
                Destroy(s.Indicator);
            }

            currentScene.hotspots.Clear();

        }

        // Has to be set before LoadFile and GenerateOutlines, which write NorthOffset and read
        // Corrections through currentScene.
        currentScene = newScene;

        LoadFile(newScene);
        GenerateOutlines(newScene);

        // Sets the texture again because a cached scene reaches this point without FetchTexture
        // running.
        SceneSphere.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", currentScene.Tex);
        BlurManager.State = BlurControl.BlurState.BlurOut;
        LoadingNextScene = false;

        if (AlertManager != null && AlertManager.enabled && AlertsEnabled)
        {
            AlertManager.GenerateAlerts();
        }

    }

    public void SetTexture(Scene newScene)
    {
    }

    /// <summary>
    /// Parses the scene XML into tilt limits, level corrections, north offset and hotspots, and
    /// rotates the sphere by the corrections. Besides updating newScene, it writes TiltLimit,
    /// currentScene.NorthOffset and PreviousNorthOffset.
    /// </summary>
    public void LoadFile(Scene newScene)
    {
        String content = newScene.Content;


        XmlDocument Doc = new XmlDocument();
        // A null resolver keeps the parser from loading external DTDs or entities.
        Doc.XmlResolver = null;

        Doc.LoadXml(content);


        XmlNodeList vp = Doc.GetElementsByTagName("viewingparameter");

        // Requires at least one viewingparameter element. Unlike the corrections below, a
        // malformed tilt number is not caught and ends the load.
        foreach (XmlNode x in vp[0].ChildNodes)
        {
            if (x.Name == "tilt")
            {
                foreach (XmlNode n in x.ChildNodes)
                {
                    if (n.Name == "min")
                    {
                        // InvariantCulture makes "12.5" parse the same whatever the system locale
                        // is.
                        TiltLimit.y = float.Parse(n.InnerText, CultureInfo.InvariantCulture);
                    }

                    if (n.Name == "max")
                    {
                        TiltLimit.x = float.Parse(n.InnerText, CultureInfo.InvariantCulture);
                    }
                }
            }
        }

        XmlNodeList input = Doc.GetElementsByTagName("input");

        // Requires an input element. A missing or malformed levelroll or levelpitch leaves the
        // value from an earlier load, or zero.
        foreach (XmlNode n in input[0].ChildNodes)
        {
            try
            {
                if (n.Name == "levelroll")
                {
                    newScene.Corrections.x = float.Parse(n.InnerText.Trim(), CultureInfo.InvariantCulture);
                }

                if (n.Name == "levelpitch")
                {
                    newScene.Corrections.y = float.Parse(n.InnerText.Trim(), CultureInfo.InvariantCulture);
                }

            }
            catch
            {

            }
        }

        input = Doc.GetElementsByTagName("viewingparameter");

        if (input.Count > 0)
        {
            foreach (XmlNode n in input[0].ChildNodes)
            {
                try
                {
                    if (n.Name == "pannorth")
                    {
                        newScene.Corrections.z = float.Parse(n.InnerText.Trim(), CultureInfo.InvariantCulture);

                    }
                }
                catch
                {

                }
            }
        }

        // Pitch becomes the x rotation, negated roll the y rotation and pannorth the z rotation,
        // all in local space on top of InitialSphereRotation. For example, roll 2, pitch -1 and
        // pannorth 30 give Rotate(-1, -2, 30).
        SceneSphere.transform.Rotate(new Vector3(newScene.Corrections.y, -newScene.Corrections.x, newScene.Corrections.z));

        XmlNodeList hotspots = Doc.GetElementsByTagName("hotspot");

        // A fresh list; the previous HotSpot indicators were already destroyed in LoadScene.
        newScene.hotspots = new List<HotSpot>();

        foreach (XmlNode hs in hotspots)
        {

            HotSpot spot = new HotSpot();
            spot.verts = new List<Vector2>();
            // Every child is tested against every name, so a later duplicate element overwrites an
            // earlier one.
            foreach (XmlNode n in hs.ChildNodes)
            {
                if (n.Name == "url")
                {
                    spot.IsLink = true;
                    spot.LinksTo = n.InnerText;
                }

                if (n.Name == "id")
                {
                    spot.IDName = n.InnerText;
                }

                if (n.Name == "title")
                {
                    // The match is case-insensitive, so "Arrow" also gives arrow style, and an
                    // arrow keeps an empty Title.
                    switch (n.InnerText.ToLower())
                    {
                        case "arrow":
                            spot.Style = HotSpot.HotSpotStyle.arrow;
                            break;
                    }

                    // A second title element is ignored once the style has left normal.
                    if (spot.Style == HotSpot.HotSpotStyle.normal)
                    {
                        spot.Title = n.InnerText;
                        spot.Style = HotSpot.HotSpotStyle.sign;
                    }
                }

                if (n.Name == "description")
                {
                    spot.Description = n.InnerText;
                }

                if (n.Name == "polygon")
                {
                    foreach (XmlNode v in n.ChildNodes)
                    {
                        if (v.Name == "vertex")
                        {
                            Vector2 vert = new Vector2();
                            // A vertex missing pan or tilt keeps 0 for that component.
                            foreach (XmlNode vn in v.ChildNodes)
                            {
                                if (vn.Name == "pan")
                                    vert.x = float.Parse(vn.InnerText, CultureInfo.InvariantCulture);

                                if (vn.Name == "tilt")
                                    vert.y = float.Parse(vn.InnerText, CultureInfo.InvariantCulture);
                            }

                            spot.verts.Add(vert);
                        }
                    }
                }
            }

            // A hotspot with no polygon gets no Indicator, so it is left out of the list.
            if (spot.verts.Count > 0)
                newScene.hotspots.Add(spot);

        }


        // NorthOffset is written through currentScene, which LoadScene has already pointed at
        // newScene.
        XmlNodeList ps = Doc.GetElementsByTagName("viewingparameter");

        if (ps.Count > 0)
        {
            foreach (XmlNode n in ps[0].ChildNodes)
            {
                if (n.Name == "pannorth")
                {
                    currentScene.NorthOffset = float.Parse(n.InnerText, CultureInfo.InvariantCulture);
                }
            }
        }

        PreviousNorthOffset = currentScene.NorthOffset;

    }




    /// <summary>
    /// Builds one indicator per hotspot: a filled, collidable mesh for the polygon on a radius of
    /// 4.5 around the origin, plus a detail child placed toward the polygon's centre. It then hands
    /// the hotspot list to ConnectHotspotsToARDI.
    /// </summary>
    public void GenerateOutlines(Scene scene)
    {
        transform.rotation = baseRot;
        // The camera position is used below to decide which side of each triangle faces the
        // viewer.
        Transform Target = Camera.main.transform;

        foreach (HotSpot spot in scene.hotspots)
        {
            // A hotspot with no polygon gets no Indicator. LoadFile leaves such hotspots out of the
            // list, since several later loops dereference spot.Indicator without checking.
            if (spot.verts == null || spot.verts.Count == 0)
            {
                continue;
            }

            Debug.Log("Creating Hotspot " + spot.IDName);

            // Each hotspot gets its own copy of the ObjectIndicator template, and the indicator's
            // root is where the mesh components are added.
            spot.Indicator = Instantiate(ObjectIndicator);
            spot.Indicator.SetActive(true);



			  LineRenderer Outline = spot.Indicator.GetComponent<LineRenderer>();
			  // One extra point, so the outline returns to its first vertex.
			  Outline.positionCount = spot.verts.Count + 1;
			   
              TextMesh IDName = spot.Indicator.GetComponentInChildren<TextMesh>();
              IDName.text = spot.IDName;

              if (spot.IsLink)
              {
                  spot.Indicator.layer = 8;
              }

            // Aims this transform along each vertex direction (tilt as negated pitch, pan as yaw)
            // and records where the ray hits. A ray that hits nothing adds no point, so positions
            // can be shorter than verts.
            foreach (Vector2 v in spot.verts)
            {

                transform.rotation = baseRot;
                transform.Rotate(-v.y, v.x, 0);
                ray.origin = transform.position;
                ray.direction = transform.forward;

                if (Physics.Raycast(ray, out rh))
                {
                    spot.positions.Add(rh.point);
                }

            }

            // Closes the loop. This needs at least one ray hit, or the index is out of range.
            spot.positions.Add(spot.positions[0]);

            spot.Indicator.transform.position = Vector3.zero;

            Transform Detail = spot.Indicator.transform.GetChild(0);

            LineRenderer lineRenderer = spot.Indicator.GetComponent<LineRenderer>();
            // The outline is hidden; the filled mesh below is what shows and takes clicks.
            lineRenderer.enabled = false;

            try
            {
                // Use the indicator GameObject to hold the new mesh
                GameObject meshObject = spot.Indicator;
                meshObject.name = spot.IDName;

                // Add a MeshFilter to the game object.  This will hold our mesh.
                MeshFilter meshFilter = meshObject.AddComponent<MeshFilter>();

                // Add a MeshRenderer to the game object.  This will actually let the mesh
                // be rendered while the game is running.
                MeshRenderer meshRenderer = meshObject.AddComponent<MeshRenderer>();
                MeshCollider meshCollider = meshObject.AddComponent<MeshCollider>();

                // Use the general triangulator so any polygon outline can be filled.
                Triangulator tr = new Triangulator(spot.verts.ToArray());

                // Create the Mesh
                Mesh mesh = new Mesh();
                mesh.name = spot.IDName + " Generated";

                List<Vector3> vertices = new List<Vector3>();

                // Set the mesh vertices.
                foreach (Vector2 v in spot.verts)
                {
                    // Each vertex is the point 4.5 units ahead, rotated by negated tilt and
                    // negated pan. Pan 90 and tilt 0 give Euler(0, -90, 0), which maps (0, 0, 4.5)
                    // to (-4.5, 0, 0).
                    Vector3 StartPoint = new Vector3(0, 0, 4.5f);

                    Matrix4x4 mat = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.Euler(-v.y, -v.x, 0), new Vector3(1,1,1));

                    vertices.Add(mat.MultiplyPoint(StartPoint));
                }

                mesh.SetVertices(vertices);

                int[] Triangles = tr.Triangulate();

                // For each triangle, a plane is formed from its three vertices. When the camera
                // lies on the negative side, two indices are swapped, which reverses the winding
                // so the face points at the viewer.
                for(int i= 0; i < Triangles.Length; i += 3)
                {
                        Plane p = new Plane(vertices[Triangles[i]], vertices[Triangles[i + 1]], vertices[Triangles[i + 2]]);
                        float dist = p.GetDistanceToPoint(Target.position);

                        if(dist < 0)
                        {
                            int temp = Triangles[i + 2];
                            Triangles[i + 2] = Triangles[i + 1];
                            Triangles[i + 1] = temp;
                    }
                }

                mesh.SetTriangles(Triangles, 0);

                // Bounds and normals are recalculated after the triangles are set, since they
                // depend on them.
                mesh.RecalculateBounds();
                mesh.RecalculateNormals();
                mesh.RecalculateTangents();

                meshFilter.sharedMesh = mesh;

               
                // Sharing the rendered mesh makes the collider match the visible polygon, which is
                // what Update's pick raycasts hit. A non-convex collider keeps concave outlines.
                meshCollider.sharedMesh = mesh;
                meshCollider.convex = false;

                meshRenderer.material = AssetMaterial;

            }
            catch (Exception E)
            {

            }


            // Labels stay hidden until hover or click shows them in Update.
            Indicator IndicatorScript = spot.Indicator.GetComponent<Indicator>();

              IndicatorScript.Title.SetActive(false);
              IndicatorScript.Background.SetActive(false);
              IndicatorScript.DetailBG.SetActive(false);
              IndicatorScript.IsLink = spot.IsLink;
              IndicatorScript.LinksTo = spot.LinksTo;

            // Stays inactive until DownloadAssetInfo matches it to an asset or finds an XML title
            // for it.
            spot.Indicator.SetActive(false);

            Bounds b = spot.Indicator.GetComponent<MeshFilter>().mesh.bounds;

            // The detail child goes 2.5 units from the origin toward the mesh's bounds centre: a
            // centre of (0, 0, 4) gives (0, 0, 2.5).
            Detail.position = b.center.normalized * 2.5f;

            Detail.LookAt(this.transform);

            GameObject DetailObject = spot.Indicator.transform.GetChild(0).gameObject;

            // A detail closer to the camera than MinIndicatorDistance is pushed out along the same
            // line to exactly that distance. With the camera at the origin, a detail at 2.5 and a
            // minimum of 3, it moves to 3 units along its own direction.
            if (Vector3.Distance(Camera.main.transform.position, DetailObject.transform.position) < MinIndicatorDistance)
            {
                Vector3 Dir = Camera.main.transform.position - DetailObject.transform.position;
                Dir.Normalize();

                DetailObject.transform.position = Camera.main.transform.position + (-Dir * MinIndicatorDistance);
            }

            // Yaws the whole indicator by the scene's pannorth. The detail child is placed before
            // this and turns with its parent.
            spot.Indicator.transform.localRotation = Quaternion.Euler(0, currentScene.Corrections.z, 0);

        }
        // Runs only after every indicator exists, because the download callback activates and
        // relabels them.
        ConnectHotspotsToARDI();



        transform.rotation = baseRot;

    }

    /// <summary>
    /// Joins the hotspot IDs into one comma-separated list for DownloadAssetInfo. Numeric IDs are
    /// rewritten through int.Parse and other non-empty IDs are kept as they are, so "12", "abc", ""
    /// and "007" give "12,abc,7".
    /// </summary>
    public void ConnectHotspotsToARDI()
    {
        StringBuilder sb = new StringBuilder();


        foreach (HotSpot spot in currentScene.hotspots)
        {
            try
            {
                int idname = int.Parse(spot.IDName);

                if (sb.Length != 0)

                {
                    sb.Append(",");
                }

                sb.Append(idname.ToString());
            }
            catch
            {
                if (spot.IDName != null && spot.IDName != String.Empty)
                {
                    if (sb.Length != 0)
                    {
                        sb.Append(",");
                    }

                    sb.Append(spot.IDName);
                }
            }
        }

        StartCoroutine(DownloadAssetInfo(sb.ToString()));
    }

    /// <summary>
    /// Shows the loading icon and starts CreatePath, which hides the icon when it ends.
    /// </summary>
    public void GeneratePath(int TargetScene, int StartScene)
    {
        if (LoadingIcon != null)
        {
            LoadingIcon.SetActive(true);
        }

        // Download Scene Target For TargetAsset
        StartCoroutine(CreatePath(TargetScene, StartScene));


    }

    /// <summary>
    /// Builds Path from StartScene to the scene holding TargetAsset. The target is resolved to a
    /// scene first, either directly or through RequestCamera, and the server's route is then turned
    /// into look-and-move steps. If no usable route comes back, it teleports instead.
    /// </summary>
    IEnumerator CreatePath(int TargetAsset, int StartScene)
    {
        string WebServer = DataCore.GetCore().GetComponent<ARDIServer>().WebServerURL;

        bool Failed = false;

        bool TargetIsScene = false;

        // A target equal to a known scene's ARDIID is itself the destination; anything else is
        // treated as an asset and must be looked up.
        foreach (Scene s in Scenes)
        {
            if (TargetAsset == s.ARDIID)
            {
                TargetIsScene = true;
            }
        }

        if (TargetIsScene == false)
        {
            EndScene = -1;
            Coroutine GetTargetCam = StartCoroutine(RequestCamera(TargetAsset));

            // Yielding the Coroutine waits until RequestCamera has filled EndScene.
            yield return GetTargetCam;

            if (EndScene < 0)
            {
                Failed = true;
                EndScene = -1;
                if (LoadingIcon != null)
                {
                    LoadingIcon.SetActive(false);
                }

                if (FailureIcon != null)
                {
                    FailureIcon.GetComponent<Animator>().SetTrigger("Failed");
                }
            }
        }

        else
        {
            EndScene = TargetAsset;
        }

        if (Failed == false)
        {
            WWWForm WebForm = new WWWForm();


            WebForm.AddField("from", StartScene.ToString());
            WebForm.AddField("to", EndScene.ToString());

            Debug.LogWarning("Requesting Route From " + StartScene.ToString() + " to " + EndScene.ToString());

            string RequestString = "http://" + WebServer + "/api/360/route";
            WWW Fetcher = new WWW(RequestString, WebForm);

            yield return Fetcher;

            XmlDocument Doc = new XmlDocument();
            Doc.XmlResolver = null;
            Doc.LoadXml(Fetcher.text);

            XmlNodeList Lst = Doc.GetElementsByTagName("point");

            Debug.Log("PathNodes received: " + Fetcher.text);

            Path.Clear();
            int CurrentSceneID = StartScene;


            // Each point whose id differs from the current scene becomes a step "in the current
            // scene, look at this id", and the walk then moves on to that id. Repeats and
            // non-numeric ids are skipped, and points after EndScene is reached are ignored. Start
            // 5, end 9 and points 5, 7, 9, 12 give steps (5→7) and (7→9).
            foreach (XmlNode n in Lst)
            {
                PathNode PN = new PathNode();

                if (CurrentSceneID != EndScene)
                {
                    string ID = n.Attributes["id"].Value;

                    try
                    {
                        int Keypoint = int.Parse(ID);

                        if (Keypoint != CurrentSceneID)
                        {
                            PN.LookAtAssetID = Keypoint;
                            PN.Scene = CurrentSceneID;
                            CurrentSceneID = Keypoint;
                            Path.Add(PN);
                        }
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // CurrentSceneID == EndScene, ignore it

                }
            }

            // The route must arrive at EndScene; a route that stops short counts as failed.
            if (CurrentSceneID != EndScene)
            {
                Failed = true;
            }

            if (Failed == false)
            {
                // The last step stays in the destination scene and faces the target asset, or
                // nothing (-1) when the target was a scene.
                PathNode PN = new PathNode();
                PN.Scene = CurrentSceneID;

                if (TargetIsScene == false)
                {

                    PN.LookAtAssetID = TargetAsset;

                }
                else
                {
                    PN.LookAtAssetID = -1;

                }
                Path.Add(PN);

                if (Path.Count > 0)
                {
                    ExploringPath = true;
                    SkipPathBtn.SetActive(true);
                }
            }
            else
            {
                Path.Clear();
                Debug.LogError("Error: Failed to generate path from Scene:" + StartScene + " to asset:" + TargetAsset);
            }

            // Path is empty only after a failure. The viewer then jumps straight to EndScene, with
            // NoMovement clearing the transition offset first.
            if (Path.Count == 0)
            {
                Debug.LogError("No path located between " + StartScene + " and " + EndScene + ". Teleporting instead.");

                enabled = true;
                NoMovement();
                MoveToScene(EndScene, TargetAsset, false);

            }

            EndScene = -1;

            if (LoadingIcon != null)
            {
                LoadingIcon.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Keeps only the last node, so the next Update step goes straight to the destination.
    /// </summary>
    public void SkipToDestination()
    {
        if (ExploringPath)
        {
            while (Path.Count > 1)
            {
                Path.Remove(Path[0]);
            }
        }
    }

    /// <summary>
    /// Asks the camera search for the asset id prefixed with "#" and stores the first returned
    /// scene's id in EndScene. When no scene element comes back, the id stays -2; when the id does
    /// not parse, it stays -1. Both values count as failure in CreatePath.
    /// </summary>
    IEnumerator RequestCamera(int ID)
    {
        int TargetScene = -1;

        Debug.Log("SelectAsset Recieved: " + ID);

        string WebServer = DataCore.GetCore().GetComponent<ARDIServer>().WebServerURL;

        WWWForm WebForm = new WWWForm();
        WebForm.AddField("query", "#" + ID.ToString());

        WebForm.AddField("version", "2");


        WWW Fetcher = new WWW("http://" + WebServer + "/api/360/camerasearch", WebForm);

        yield return Fetcher;

        XmlDocument Doc = new XmlDocument();
        Doc.XmlResolver = null;
        Doc.LoadXml(Fetcher.text);

        XmlNodeList Lst = Doc.GetElementsByTagName("scene");
        string SceneID = "-2";
        foreach (XmlNode n in Lst)
        {
            foreach (XmlNode c in n.ChildNodes)
            {
                if (c.Name == "id")
                    SceneID = c.InnerText;
            }

            break;
        }

        try
        {
            TargetScene = int.Parse(SceneID);
        }
        catch
        {
        }

        EndScene = TargetScene;
    }




    /// <summary>
    /// Word-wraps S with CRLF breaks. "aa bbb cc" at 5 gives "aa ", then "bbb " on a new line, then
    /// "cc" on another. A word longer than MaxChars is not split, and a leading break before an
    /// oversized first word is removed by Trim; the spaces before inner breaks are kept.
    /// </summary>
    public string SplitIt(string S, int MaxChars)
    {
        StringBuilder sb = new StringBuilder();
        string[] Words = S.Split(' ');
        int Chars = 0; // The number of characters on the current line so far.
        foreach (string W in Words)
        {
            if (Chars + W.Length > MaxChars)
            {
                sb.Append("\r\n");
                Chars = 0;
            }
            sb.Append(W + " ");
            Chars += W.Length + 1;
        }
        return sb.ToString().Trim();
    }



    /// <summary>
    /// Posts the id list, labels and colours each hotspot whose IDName equals an asset's lookup
    /// attribute, and records the asset id on its indicator. It then shows XML-titled hotspots that
    /// have no id. The second pass runs even when the request fails.
    /// </summary>
    IEnumerator DownloadAssetInfo(string ids)
    {
        ARDIServer Srv = DataCore.GetCore().GetComponent<ARDIServer>();
        // This URL is only written to the log; the request itself posts idlist as a form field.
        string TempURL = "http://" + Srv.WebURL + "/api/360/assets?idlist=" + ids;

        Debug.Log("Requesting IDs: " + TempURL);

        WWWForm WebForm = new WWWForm();
        WebForm.AddField("idlist", ids);


        WWW Fetcher = new WWW("http://" + Srv.WebURL + "/api/360/assets", WebForm);

        yield return Fetcher;

        if (string.IsNullOrEmpty(Fetcher.error))
        {

            XmlDocument Doc = new XmlDocument();
            Doc.XmlResolver = null;
            Doc.LoadXml(Fetcher.text);

            XmlNodeList Lst = Doc.GetElementsByTagName("asset");

            foreach (XmlNode n in Lst)
            {
                string lookup = n.Attributes["lookup"].Value;
                string AssetID = n.Attributes["id"].Value;

                int id = int.Parse(AssetID);

                string title = n.InnerText;
                bool IsLink = false;

                // A scene attribute on the asset marks the hotspot as a navigation link.
                if (n.Attributes != null && n.Attributes.GetNamedItem("scene") != null)
                {
                    IsLink = true;
                }

                // Only the first hotspot whose IDName matches is updated.
                foreach (HotSpot spot in currentScene.hotspots)
                {
                    if (spot.IDName == lookup)
                    {
                        spot.Indicator.SetActive(true);

                        Indicator Ia = spot.Indicator.GetComponent<Indicator>();
                        spot.Indicator.name = title;

                        Ia.IDName.text = title;

                        if (IsLink)
                        {
                            spot.IsLink = true;

                            spot.Indicator.GetComponent<MeshRenderer>().material = NavMaterial;

                            Ia.IsLink = true;

                            Bounds b = spot.Indicator.GetComponent<MeshFilter>().mesh.bounds;

                            // For a link whose mesh spans the horizon (max y above 0, min y below
                            // 0), the detail child is flattened onto y = 0 and turned to face the
                            // origin: (1, 0.8, 2) becomes (1, 0, 2).
                            if (b.max.y > 0)
                            {
                                if (b.min.y < 0)
                                {
                                    spot.Indicator.transform.GetChild(0).position = Vector3.Scale(spot.Indicator.transform.GetChild(0).position, new Vector3(1, 0, 1));

                                    spot.Indicator.transform.GetChild(0).LookAt(Vector3.zero, Vector3.up);
                                }
                            }
                        }
                        else
                        {
                            spot.IsLink = false;
                            Ia.IsLink = false;
                        }

                        Ia.ARDIID = id;
                        break;
                    }
                }
            }
        }
        else
        {
            Debug.LogError("Failed To Download: " + Fetcher.error);
        }



        // Hotspots without an id but with an XML title are shown using that title with a faint
        // yellow tint. A description turns on detail mode, and its text is wrapped at 40
        // characters into the DetailBG text.
        foreach (HotSpot spot in currentScene.hotspots)
        {
            if (string.IsNullOrEmpty(spot.IDName) && spot.Title != String.Empty)
            {
                spot.Indicator.SetActive(true);
                Indicator Ia = spot.Indicator.GetComponent<Indicator>();


                spot.Indicator.name = spot.Title;

                Ia.IDName.text = spot.Title;

                spot.IsLink = false;
                Ia.IsLink = false;

                spot.Indicator.GetComponent<MeshRenderer>().material.SetColor("_TintColor", new Color(1f, 1f, 0f, 0.1f));

                if (spot.Description != null && spot.Description != String.Empty)
                {
                    Ia.HasDetail = true;

                    MeshRenderer[] RendList = spot.Indicator.GetComponentsInChildren<MeshRenderer>(true);

                    foreach (MeshRenderer r in RendList)
                    {
                        if (r.name == "DetailBG")
                        {
                            r.gameObject.GetComponentInChildren<TextMesh>(true).text = SplitIt(spot.Description, 40);
                        }

                    }
                }
            }
        }

        InfoDownloadComplete = true;
    }


    /// <summary>
    /// Component-wise average; an empty array gives zero. (0,0,0) and (2,4,6) give (1,2,3).
    /// </summary>
    private Vector3 GetMeanVector(Vector3[] positions)
    {
        if (positions.Length == 0)
            return Vector3.zero;
        float x = 0f;
        float y = 0f;
        float z = 0f;
        foreach (Vector3 pos in positions)
        {
            x += pos.x;
            y += pos.y;
            z += pos.z;
        }
        return new Vector3(x / positions.Length, y / positions.Length, z / positions.Length);
    }

    /// <summary>
    /// Returns the indicator whose root Indicator component carries this ARDIID, or null if none
    /// does.
    /// </summary>
    public GameObject FindAssetInScene(int ARDIID)
    {
        foreach (HotSpot spot in currentScene.hotspots)
        {
            Indicator ind = spot.Indicator.GetComponent<Indicator>();
            if (ind != null && ind.ARDIID == ARDIID)
            {
                return ind.gameObject;
            }
        }

        return null;
    }

    /// <summary>
    /// Finds the indicator for the asset (on its root or a child) and has MouseMovementHandler
    /// rotate toward its detail child. It does nothing when no scene is loaded or the asset is
    /// absent. A pending ActivateOnLook is honoured and then cleared.
    /// </summary>
    public void LookAtAsset(int ARDIID)
    {
        GameObject TargetObj = null;
        if (currentScene == null)
        {
            return;
        }

        foreach (HotSpot spot in currentScene.hotspots)
        {
            Indicator ind = spot.Indicator.GetComponentInChildren<Indicator>();
            if (ind != null && ind.ARDIID == ARDIID)
            {
                TargetObj = ind.gameObject;
                break;
            }
        }

        if (TargetObj == null)
        {
            return;
        }

        LookAtAssetID = ARDIID;

        // The target is the detail child's position seen from this object, not from the mesh
        // centre.
        Quaternion TargetRot = Quaternion.LookRotation((TargetObj.transform.GetChild(0).position - transform.position).normalized, Vector3.up);
        MouseMovementHandler.RotateTo(TargetRot);
        MouseMovementHandler.Rotating = true;

        if (ActivateOnLook)
        {
            ActivateAsset(ARDIID);
            ActivateOnLook = false;
        }


    }

    public void MoveToAsset(int AssetID, bool Activate = false)
    {
        ARDIServer Srv = DataCore.GetCore().GetComponent<ARDIServer>();


        // "%23" is the URL-encoded "#", the same query form RequestCamera posts.
        // GetCamerasForAsset receives the reply.
        Srv.CallAPI("360/camerasearch?version=2&query=%23" + AssetID, GetCamerasForAsset);

    }

    /// <summary>
    /// Without a loaded scene it jumps straight to the asset's scene; otherwise it routes from the
    /// current scene.
    /// </summary>
    public void NavigateToAsset(int AssetID, bool Activate = false)
    {
        if (currentScene == null)
        {
            MoveToAsset(AssetID, Activate);
        }
        else
        {
            GeneratePath(AssetID, currentScene.ARDIID);
        }
    }

    /// <summary>
    /// Ranks candidate scenes: entries with Bump set come first, then the rest in order of
    /// string.CompareTo on Name.
    /// </summary>
    private class SceneInfo : IComparable<SceneInfo>
    {
        public string Name;
        public int SceneID;
        public int LookatID = -1;
        public bool Bump;

        public int CompareTo(SceneInfo other)
        {
            if (Bump == true && other.Bump == false)
            {
                return -1;
            }

            if (Bump == false && other.Bump == true)
            {
                return 1;
            }

            return Name.CompareTo(other.Name);

        }
    }

    /// <summary>
    /// Picks the first scene after sorting and moves there, facing its lookatid. An empty list or
    /// any parse or XML error triggers the failure animation. With scenes "Lobby" (4) and "Atrium"
    /// (9), Atrium wins and scene 9 is loaded.
    /// </summary>
    private void GetCamerasForAsset(string s)
    {
        try
        {
            XmlDocument Doc = new XmlDocument();
            Doc.XmlResolver = null;

            Doc.LoadXml(s);

            
            
            XmlNodeList Lst = Doc.GetElementsByTagName("scene");

            int TargetScene = -1;
            int LookAtAsset = -1;

            List<SceneInfo> LstScene = new List<SceneInfo>();

            foreach (XmlNode n in Lst)
            {
                // The element's whole text is the fallback name; a name child replaces it.
                string Name = n.InnerText;
                string LookAtid = string.Empty, SceneID = string.Empty;


                foreach (XmlNode c in n.ChildNodes)
                {
                    if (c.Name == "name")
                        Name = c.InnerText;


                    if (c.Name == "id")
                        SceneID = c.InnerText;


                    if (c.Name == "lookatid")
                        LookAtid = c.InnerText;
                }

                int id = int.Parse(SceneID);

                SceneInfo ScInfo = new SceneInfo();

                ScInfo.Name = Name;

                if (LookAtid != string.Empty)
                {
                    ScInfo.LookatID = int.Parse(LookAtid);
                }

                ScInfo.SceneID = id;

                LstScene.Add(ScInfo);
            }

            LstScene.Sort();

            if (LstScene.Count > 0)
            {
                TargetScene = LstScene[0].SceneID;
                LookAtAsset = LstScene[0].LookatID;

                // Re-enables this component so Update runs and drives the transition.
                enabled = true;
                MoveToScene(TargetScene, LookAtAsset, false);
            }
            else
            {
                FailureIcon.GetComponent<Animator>().SetTrigger("Failed");
            }
        }
        catch
        {
            FailureIcon.GetComponent<Animator>().SetTrigger("Failed");
        }

    }

    /// <summary>
    /// Same selection as GetCamerasForAsset, but it stores the look target and passes the chosen
    /// scene id on to MoveToAsset or GeneratePath. Errors are not caught here.
    /// </summary>
    private void GetPathForAsset(string s)
    {
        XmlDocument Doc = new XmlDocument();
        Doc.XmlResolver = null;

        Doc.LoadXml(s);

        XmlNodeList Lst = Doc.GetElementsByTagName("scene");

        int TargetScene = -1;
        int LookAtAsset = -1;

        List<SceneInfo> LstScene = new List<SceneInfo>();

        foreach (XmlNode n in Lst)
        {
            string Name = n.InnerText;
            string LookAtid = string.Empty, SceneID = string.Empty;


            foreach (XmlNode c in n.ChildNodes)
            {
                if (c.Name == "name")
                    Name = c.InnerText;


                if (c.Name == "id")
                    SceneID = c.InnerText;


                if (c.Name == "lookatid")
                    LookAtid = c.InnerText;
            }

            int id = int.Parse(SceneID);

            SceneInfo ScInfo = new SceneInfo();

            ScInfo.Name = Name;

            if (LookAtid != string.Empty)
            {
                ScInfo.LookatID = int.Parse(LookAtid);
            }
            ScInfo.SceneID = id;

            LstScene.Add(ScInfo);
        }

        LstScene.Sort();

        if (LstScene.Count > 0)
        {
            TargetScene = LstScene[0].SceneID;
            LookAtAsset = LstScene[0].LookatID;

            enabled = true;
            LookAtAssetID = LookAtAsset;

            if (currentScene == null)
            {
                MoveToAsset(TargetScene, false);
            }
            else
            {
                GeneratePath(TargetScene, currentScene.ARDIID);
            }
        }
    }

    /// <summary>
    /// A zero offset gives the next blur transition no direction.
    /// </summary>
    public void NoMovement()
    {
        BlurManager.TransitionOffset = Vector3.zero;
    }

    /// <summary>
    /// Starts a blurred transition to the scene with this ARDIID; the actual load happens in Update
    /// once the view is blurred. When the scene is already shown and an asset is given, it only
    /// turns to the asset. An unknown scene id triggers the failure animation.
    /// </summary>
    public void MoveToScene(int SceneID, int AssetID = -1, bool Activate = false)
    {
        Scene scene = Scenes.Find(x => x.ARDIID == SceneID);

        if (scene != null)
        {
            nextScene = scene;

            if (AssetID != -1)
            {
                // For a scene that has not been loaded yet, hotspots is empty, so NextSceneTarget
                // is only found for the current or a cached scene. ActivateOnLook is set either way,
                // so LookAtAsset opens the asset on arrival.
                ActivateOnLook = Activate;
                foreach (HotSpot spot in scene.hotspots)
                {
                    Indicator ind = spot.Indicator.GetComponentInChildren<Indicator>();

                    if (ind.ARDIID == AssetID)
                    {

                        NextSceneTarget = spot.Indicator;
                        break;
                    }
                }
            }

            if (currentScene != null && currentScene.ARDIID == SceneID && AssetID != -1)
            {

                LookAtAsset(AssetID);
                return;

            }

            Ray r = new Ray();
            r.origin = Camera.main.transform.position;
            r.direction = Camera.main.transform.forward;





            // The walk length comes from the pair of scenes. currentScene may still be null on a
            // first move.
            BlurManager.MaxWalk = SceneBuilder360.GetTransitionWalk(currentScene, nextScene);

            RaycastHit h;

            // Only colliders on LinkLayer count. On a miss the previous TransitionOffset is kept.
            if (Physics.Raycast(r, out h, Mathf.Infinity, LinkLayer))
            {
                BlurManager.TransitionOffset = h.collider.bounds.center;
            }


            if (currentScene != null)
                DeactivateAllIndicators();

            // Update waits for BlurIn to reach Blurred, then preloads nextScene and faces
            // LookAtAssetID once the blur clears.
            LoadingNextScene = true;
            LookAtAssetID = AssetID;
            BlurManager.State = BlurControl.BlurState.BlurIn;
        }
        else
        {
            FailureIcon.GetComponent<Animator>().SetTrigger("Failed");
        }

    }

    public void DeactivateAllIndicators()
    {

        foreach (HotSpot spot in currentScene.hotspots)
        {
            spot.Indicator.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Opens the AR2DElement under the indicator carrying this ARDIID, enabling it and refreshing
    /// it if it is closed. It does nothing if no indicator matches.
    /// </summary>
    public void ActivateAsset(int ARDIID)
    {
        GameObject TargetObj = null;
        foreach (HotSpot spot in currentScene.hotspots)
        {
            Indicator ind = spot.Indicator.GetComponentInChildren<Indicator>();
            if (ind != null && ind.ARDIID == ARDIID)
            {
                TargetObj = spot.Indicator.gameObject;
                break;
            }
        }

        if (TargetObj != null)
        {
            AR2DElement Elm = TargetObj.GetComponentInChildren<AR2DElement>();
            Elm.ActiveARDIID = ARDIID;
            Elm.enabled = true;
            if (Elm.gameObject.activeSelf == false)
            {
                Elm.gameObject.SetActive(true);
            }

            if (Elm.IsOpen == false)
            {
                Elm.Refresh();
            }
        }
    }

    /// <summary>
    /// Order matters here. While a scene is loading, nothing after the transition block runs. The
    /// block that completes a transition also returns early. Path steps are started only when no
    /// blur or rotation is active, and picking is skipped while the pointer is over UI.
    /// </summary>
    void Update()
    {
        // 1920×1080 with MoveThreshold 3 gives 2073600 / 300000 = 6.912 pixels of allowed travel.
        MoveCheck = Screen.width * Screen.height / (MoveThreshold * 100000f);

        if (Input.GetKeyDown(KeyCode.F12))
        {
            ScreenCapture.CaptureScreenshot("Screenshot.png");
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }

       



        // The first asset is looked at only after DownloadAssetInfo has assigned asset ids to
        // indicators.
        if (FirstAssetID != -1 && InfoDownloadComplete == true)
        {
            LookAtAsset(FirstAssetID);
            FirstAssetID = -1;
        }

        if (LoadingNextScene)
        {
            // nextScene is cleared after preloading, so later Blurred frames do not start the
            // downloads again. LoadScene clears LoadingNextScene when the scene is built.
            if (BlurManager.State == BlurControl.BlurState.Blurred)
            {
                if (nextScene != null)
                    PreloadScene(nextScene);
                nextScene = null;

                ShowingNextScene = true;
            }

            return;
        }
        else
        {
            // After a transition has fully unblurred, it turns to the pending asset once and skips
            // the rest of the frame.
            if (BlurManager.State == BlurControl.BlurState.None && ShowingNextScene == true)
            {
                if (LookAtAssetID != -1)
                {
                    LookAtAsset(LookAtAssetID);
                    LookAtAssetID = -1;
                }

                ShowingNextScene = false;
                return;
            }
        }

        // A pending look with no transition snaps the camera straight at the indicator instead of
        // rotating smoothly.
        if(LookAtAssetID != -1 && BlurManager.State == BlurControl.BlurState.None)
        {
            GameObject TargetObj = null;

            foreach(HotSpot spot in currentScene.hotspots)
            {
                Indicator ind = spot.Indicator.GetComponent<Indicator>();

                if (ind != null && ind.ARDIID == LookAtAssetID)
                {
                    TargetObj = ind.gameObject;
                    break;
                }
            }

            if (TargetObj != null)
            {
                mainCam.transform.LookAt(TargetObj.transform);
            }

            LookAtAssetID = -1;
        }

        // Waiting for Rotating to be false and the blur to be None spaces the steps out:
        // LookAtAsset starts a rotation and MoveToScene starts a blur, so each step begins only
        // after the previous one has played.
        if (ExploringPath == true && BlurManager.State == BlurControl.BlurState.None && MouseMovementHandler.Rotating == false)
        {
            if (Path.Count > 0)
            {
                Debug.LogWarning("Kicking Off Next Step of Path");

                PathNode Pn = Path[0];

                Ray r = new Ray();
                r.origin = Camera.main.transform.position;
                r.direction = Camera.main.transform.forward;
                RaycastHit h;

                // Unlike MoveToScene, this raycast is not limited to LinkLayer.
                if (Physics.Raycast(r, out h, Mathf.Infinity))
                {
                    BlurManager.TransitionOffset = h.collider.bounds.center;
                }
                else
                {
                    Debug.LogError("Camera is not facing the exit!");
                }

                if (Pn.Scene == currentScene.ARDIID)
                {
                    LookAtAsset(Pn.LookAtAssetID);
                }
                else
                {
                    MoveToScene(Pn.Scene, Pn.LookAtAssetID);
                }



                Path.Remove(Pn);
                // Free movement stays locked until the path runs out, and the else branch below
                // releases it.
                MouseMovementHandler.LockMovement = true;

            }
            else
            {
                SkipPathBtn.SetActive(false);
                ExploringPath = false;
                MouseMovementHandler.LockMovement = false;
            }
        }

        if (LoadedAny == false && FirstScene != -1)
        {
            Scene ScnA = null;

            // Chooses FirstScene as an index or as an ARDIID depending on UseFirstSceneElement.
            // The flag is cleared so a later load does not reuse the index meaning.
            if (UseFirstSceneElement == true)
            {
                ScnA = Scenes[FirstScene];
                UseFirstSceneElement = false;
            }
            else
            {
                foreach (Scene scene in Scenes)
                {
                    if (FirstScene == scene.ARDIID)
                    {
                        ScnA = scene;
                        break;
                    }
                }
            }


            PreloadScene(ScnA);

           Debug.Log("Loading Scene: " + FirstScene);
            LoadedAny = true;
        }

        // Picking is skipped while the pointer is over a UI element.
        if (EventSystem.current.IsPointerOverGameObject() == false)
        {


            if (VRMode)
            {
                ray = new Ray(transform.position, transform.forward);
            }
            else if (CameraMode == SpecialCameraMode.igloo)
            {
                ray = new Ray(IglooController.transform.position, IglooController.transform.forward);
            }
            else
            {
                ray = mainCam.ScreenPointToRay(Input.mousePosition);
            }

            // Hover hides the previous selection's labels and shows the hit indicator's labels,
            // including the detail panel when it has one. A hit on an indicator that has an
            // AROverlayInstance in its children leaves SelectedObject unchanged.
            if (Physics.Raycast(ray, out rh, Mathf.Infinity))
            {

                Indicator Ind = rh.collider.gameObject.GetComponent<Indicator>();
                AROverlayInstance VS = null;

                if (Ind != null && Ind.gameObject != null)
                {
                    VS = Ind.gameObject.GetComponentInChildren<AROverlayInstance>();
                }

                if (SelectedObject != null)
                {
                    Indicator sd = SelectedObject.GetComponent<Indicator>();
                    sd.Title.SetActive(false);
                    sd.Background.SetActive(false);
                    sd.DetailBG.SetActive(false);
                }

                if (VS == null)
                {
                    if (Ind != null)
                    {
                        Ind.Title.SetActive(true);
                        Ind.Background.SetActive(true);

                        if (Ind.HasDetail == true)
                        {
                            Ind.DetailBG.SetActive(true);
                        }

                        SelectedObject = rh.collider.gameObject;
                    }
                    else
                    {
                        SelectedObject = null;
                    }


                }
            }
            else
            {
                if (SelectedObject != null)
                {
                    SelectedObject.GetComponent<Indicator>().Title.SetActive(false);
                    SelectedObject.GetComponent<Indicator>().Background.SetActive(false);
                    SelectedObject.GetComponent<Indicator>().DetailBG.SetActive(false);
                }

                SelectedObject = null;
            }

            // Records the press position for the click test and reselects under the pointer,
            // without the overlay check used for hover.
            if (Input.GetMouseButtonDown(0))
            {
                TotalShiftComp = Input.mousePosition;

                if (VRMode)
                {
                    ray = new Ray(transform.position, transform.forward);
                }
                else if (CameraMode == SpecialCameraMode.igloo)
                {
                    ray = new Ray(IglooController.transform.position, IglooController.transform.forward);
                }
                else
                {
                    ray = mainCam.ScreenPointToRay(Input.mousePosition);
                }

                if (Physics.Raycast(ray, out rh, Mathf.Infinity))
                {

                    Indicator Ind = rh.collider.gameObject.GetComponent<Indicator>();



                    if (SelectedObject != null)
                    {
                        Indicator sd = SelectedObject.GetComponent<Indicator>();
                        sd.Title.SetActive(false);
                        sd.Background.SetActive(false);
                        sd.DetailBG.SetActive(false);
                    }

                    if (Ind != null)
                    {
                        Ind.Title.SetActive(true);
                        Ind.Background.SetActive(true);

                        if (Ind.HasDetail == true)
                        {
                            Ind.DetailBG.SetActive(true);
                        }

                        SelectedObject = rh.collider.gameObject;
                    }
                    else
                    {
                        SelectedObject = null;
                    }
                }
                else
                {
                    if (SelectedObject != null)
                    {
                        SelectedObject.GetComponent<Indicator>().Title.SetActive(false);
                        SelectedObject.GetComponent<Indicator>().Background.SetActive(false);
                        SelectedObject.GetComponent<Indicator>().DetailBG.SetActive(false);
                    }
                    SelectedObject = null;

                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                // Counts as a click only when the pointer moved less than MoveCheck pixels since
                // the press and something is selected.
                if ((Input.mousePosition - TotalShiftComp).magnitude < MoveCheck && SelectedObject != null)
                {

                    Indicator Ind = SelectedObject.GetComponent<Indicator>();
                    if (Ind != null && Ind.IsLink == true)
                    {
                        nextScene = null;

                        foreach (Scene s in Scenes)
                        {
                            // The link's ARDIID is taken as the target scene id. When nothing
                            // matches, nextScene stays null and no transition starts, since there
                            // is no scene to preload.
                            if (s.ARDIID == Ind.ARDIID)
                            {
                                nextScene = s;
                                break;
                            }
                        }
                        if (nextScene != null)
                        {
                            // Starts the blurred transition, aimed at the centre of the clicked
                            // collider.
                            LoadingNextScene = true;
                            BlurManager.State = BlurControl.BlurState.BlurIn;
                            BlurManager.MaxWalk = SceneBuilder360.GetTransitionWalk(currentScene, nextScene);

                            BlurManager.TransitionOffset = rh.collider.bounds.center;
                        }
                    }
                    else if (Ind != null && Ind.ARDIID != 0)
                    {
                        AR2DElement Elm = SelectedObject.GetComponentInChildren<AR2DElement>();
                        Elm.ActiveARDIID = Ind.ARDIID;
                        Elm.enabled = true;
                        if (Elm.gameObject.activeSelf == false)
                        {
                            Elm.gameObject.SetActive(true);
                        }

                        if (Elm.IsOpen == false)
                        {
                            Elm.Refresh();
                        }

                    }
                }
            }
        }
    }
}
