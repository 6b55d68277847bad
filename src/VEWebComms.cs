/*
 * Configures the viewer at startup from command-line flags and Inspector fields, then chooses the
 * server to connect to. Start applies the asset, resolution, monitor, Igloo rig and startup-script
 * options. It then connects to a --server value or a server name saved in PlayerPrefs, or sets a
 * flag that one must be requested. Public methods let a caller set the server or first asset, or
 * queue navigation through the LocalIPCServer on the same GameObject.
 */
using System;
using System.Net.Sockets;
using UnityEngine;

public class VEWebComms : MonoBehaviour
{
    public Scene360 Viewer;
    public int DefaultAsset = -1;
    public string DefaultURL = "localhost";
    public string AutoStartScript;
	private bool Loading = false;
	private bool JustLoading = false;
	private bool WasLoading = false;

    /// <summary>
    /// Set when neither a command-line flag nor saved preferences supply a server.
    /// </summary>
    private bool RequestServerName = false;

    [HideInInspector]
    public GameObject [] IglooParts; 
    public enum IntegrationMode
    {
        none,
        igloo
    };

    public IntegrationMode ForceIntegrationMode;

	private ARDIServer AS;

	private bool MainAssetSet = false;
    private bool Loaded = false;

    private string ServerName = string.Empty;

    private string TmpServer = string.Empty;

    /***** External IntegrationMethods *****/
    public void Start()
    {
		Debug.Log("Starting Web Comms Module");
    	AS = DataCore.GetCore().GetComponent<ARDIServer>();

		string forcedServer = null;

		Debug.Log("The server isn't given from an external agency (webplayer or webgl)");

		string forcedResolution = "";
		string forcedFullscreen = "";

		string[] args = Environment.GetCommandLineArgs();
		// Each flag reads the argument after it; if that argument is missing, the index error is
		// swallowed and the flag is ignored.
		for (int a = 0; a < args.Length; a++) {
			if (args[a] == "--asset") {
				try {
					SetMainAsset (args [a + 1]);
				} catch {
				}
			}
			if (args [a] == "--server") {
				try {
					forcedServer = args [a + 1];
				} catch {
				}
			}
			if (args [a] == "--fs") {
				forcedFullscreen = "full";
			}
			if (args [a] == "--window") {
				forcedFullscreen = "window";
			}
			if (args [a] == "--res") {
				try {
					forcedResolution = args [a + 1];
				} catch {
				}
			}
			// --screen is 1-based on the command line and stored 0-based, so --screen 2 stores 1.
			if (args [a] == "--screen") {
				try {
					string strDisplay = args [a + 1];
					int display = int.Parse (strDisplay);
					PlayerPrefs.SetInt ("UnitySelectMonitor", display - 1);
				} catch {
				}
			}
            // Activates every IglooParts object, gives the one named Igloo a cylinder camera, and
            // disables the main camera.
            if (args[a] == "--igloobox")
            {
                try
                {
                    if (IglooParts != null)
                    {
                        foreach (GameObject GO in IglooParts)
                        {
                            if (GO.name == "Igloo")
                            {
                                IglooCameraCreator IC = GO.GetComponent<IglooCameraCreator>();
                                IC.defaultCamera = IglooCameraCreator.CameraType.Cylinder;
                            }
                            GO.SetActive(true);
                        }
                        Camera.main.gameObject.SetActive(false);
                    }
                }
                catch { }
            }

            if (args[a] == "--igloocylinder")
            {
                try
                {
                    if (IglooParts != null)
                    {
                        foreach (GameObject GO in IglooParts)
                        {
                            if (GO.name == "Igloo")
                            {
                                IglooCameraCreator IC = GO.GetComponent<IglooCameraCreator>();
                                IC.defaultCamera = IglooCameraCreator.CameraType.Cylinder;
                            }
                            GO.SetActive(true);
                        }
                        Camera.main.gameObject.SetActive(false);
                    }
                }
                catch { }
            }


            if (args[a] == "--script")
            {
                try
                {
                    AutoStartScript = args[a + 1];
                }
                catch { }
            }
        }

        if (ForceIntegrationMode != IntegrationMode.none)
        {
            if (ForceIntegrationMode == IntegrationMode.igloo)
            {
                try
                {
                    if (IglooParts != null)
                    {
                        foreach (GameObject GO in IglooParts)
                        {
                            if (GO.name == "Igloo")
                            {
                                IglooCameraCreator IC = GO.GetComponent<IglooCameraCreator>();
                                IC.defaultCamera = IglooCameraCreator.CameraType.Cylinder;
                            }
                            GO.SetActive(true);
                        }
                        Camera.main.gameObject.SetActive(false);
                    }
                }
                catch { }
            }
        }

        // --fs or --window only take effect together with --res; for example, --res 1920x1080
        // --window sets a windowed 1920 by 1080 screen. Without either flag, the current
        // fullscreen state is kept.
        if (forcedResolution != string.Empty) {
			bool forceFullScreen = Screen.fullScreen;
			if (forcedFullscreen != string.Empty) {
				if (forcedFullscreen == "window") forceFullScreen = false;
				else forceFullScreen = true;
			}
			try {
				string[] Dims = forcedResolution.Split ('x');
				int W = int.Parse (Dims [0]);
				int H = int.Parse (Dims [1]);
				Screen.SetResolution (W, H, forceFullScreen);
			} catch {
				Debug.LogError ("Unable to switch to user-provided resolution");
			}
		}

        // Runs the --script value or the Inspector value, wrapped in script tags; a failure is
        // logged and not rethrown.
        if (AutoStartScript != null)
        {
            try
            {
                ScriptSystem2.Run(gameObject, "<script>" + AutoStartScript + "</script>", string.Empty);
            }
            catch (Exception E)
            {
                Debug.LogError("Unable to play script - " + E.Message);
            }
        }

		// A command-line server takes precedence; otherwise the saved VEServerName is used, and if
		// that is also empty RequestServerName is set.
		if (forcedServer != null) {
			SetServerName (forcedServer);
		} else {
			AS.ConnectionRequired = true;
			AS.Passive = false;
			TmpServer = string.Empty;

			try {
				if (forcedServer == null)
					TmpServer = PlayerPrefs.GetString ("VEServerName");
			} catch {
			}

			if (TmpServer != string.Empty) {
				SetServerName (TmpServer);
			} else {
				RequestServerName = true;
				AS.Passive = false;
			}
		}
	}

    /// <summary>
    /// Expects kind|server|argument: for example, asset|host:8080|12/34/1 sets the server and then
    /// queues golook 12/34/1. location and route queue scene and route commands, with no
    /// originator, since those command types send no reply.
    /// </summary>
    public void RemoteControl(string S)
    {
        string[] SQ = S.Split('|');
        SetServerName(SQ[1]);
        LocalIPCServer Loc = GetComponent<LocalIPCServer>();
        if (SQ[0] == "location")
        {
            Loc.Command('Z', SQ[2], null);
        }
        if (SQ[0] == "asset")
        {
            Loc.Command('V', SQ[2], null);
        }
        if (SQ[0] == "route")
        {
            Loc.Command('U', SQ[2], null);
        }
    }


	/// <summary>
	/// Stores the name and connects only if ARDIServer has no WebServerURL yet; a non-numeric port
	/// after ':' makes int.Parse throw before any connect.
	/// </summary>
	public void SetServerName(string S) {
		ServerName = S;
		Debug.Log ("Setting Server Name To " + S);
		string[] Parts = S.Split (':');
		int port = 80;
		if (Parts.Length > 1)
			port = int.Parse (Parts [1]);

		if (AS.WebServerURL == string.Empty)
			AS.Connect (S);
	}

	/// <summary>
	/// Input is server or server|assetid, and DefaultAsset is used when there is no asset part;
	/// "host|42" connects to host and sets the first asset to 42.
	/// </summary>
	public void SetServerAndAsset(string S) {
		string sBase = DefaultAsset.ToString ();
		string[] compParts = S.Split ('|');
		ServerName = compParts [0];
		Debug.Log ("Setting Server Name To " + S);
		if (compParts.Length > 1)
			sBase = compParts [1];

		S = compParts [0];
		string[] Parts = S.Split (':');
		int port = 80;
		if (Parts.Length > 1)
			port = int.Parse (Parts [1]);

		if (AS.WebServerURL == string.Empty)
			AS.Connect (S);

		SetMainAsset (sBase);
	}

	// This will be called when an external application tells the agent to give the agent it's asset name
	public void SetMainAsset(string S) {
		MainAssetSet = true;
		Debug.LogWarning ("Building Environment Around Asset " + S);
		Viewer.FirstAssetID = int.Parse (S);
	}

	/// <summary>
	/// Builds a scriptperspective command aimed at "*" plus the object's Identity name, with an
	/// automatic angle.
	/// </summary>
	private void NavigateTo(GameObject G) {
		Identity I = G.GetComponent<Identity>();
		string Command = "<script><scriptperspective target=\"*" + I.Name + "\" angle=\"auto\"/></script>";
        Debug.Log("Running " + Command);
        ScriptSystem2.Run(gameObject, Command, string.Empty);
    }

    public void ShowAssetID(string ID)
    {
        SearchIndex SIdx = DataCore.GetCore().GetComponent<SearchIndex>();

        SIdx.SearchForID(int.Parse(ID));
    }

    /// <summary>
    /// Unlike ShowAssetID, this adds a SearchIndex to the DataCore object and reloads it when none
    /// exists.
    /// </summary>
    public void ShowAssetRelationships(string ID)
    {
        SearchIndex SIdx = DataCore.GetCore().GetComponent<SearchIndex>();
        if (SIdx == null)
        {
            SIdx = DataCore.GetCore().AddComponent<SearchIndex>();
            SIdx.Reload();
        }
        SIdx.SearchForID(int.Parse(ID));
    }
}
