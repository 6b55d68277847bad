/*
 * Accepts local connections on loopback port 7444 and turns their lines into queued commands that
 * run on Unity's main thread. A coroutine keeps one asynchronous accept outstanding, and each
 * accepted socket becomes a ControlClient with its own reader thread. Those threads call Command,
 * which appends to a list guarded by a mutex. Update drains that list once per frame, changing the
 * scene, running scripts and sending replies through the originating client. Update also drops
 * clients whose sockets are null or disconnected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

public class LocalIPCServer : MonoBehaviour
{
    /// <summary>
    /// Set in Start, so it stays null until this component has started.
    /// </summary>
    public static LocalIPCServer Instance = null;

    /// <summary>
    /// One pending unit of work: its kind, its argument text and the client to answer, which may be
    /// null for kinds that never reply.
    /// </summary>
    public class QueuedCommand
    {
        public enum QCType
        {
            request,
            command,
            script,
            hold,
            reset,
            other,
            webrequest,
            asset,
            scene,
            activate,
            golook,
            routetofrom,
            pause
        }
        public QCType Type;
        public string Command;
        public ControlClient Originator;
    }

    private TcpListener ServerSocket;
    private List<ControlClient> Clients = new List<ControlClient>();
    /// <summary>
    /// True while a BeginAcceptTcpClient is pending, so the coroutine never starts a second accept.
    /// </summary>
    private bool Awaiting = false;
    /// <summary>
    /// Hidden whenever an asset, scene, golook or route command shows the Scene.
    /// </summary>
    public GameObject AssetSelectionUI;
    public GameObject BaseObject;
    public Scene360 Scene;
    public bool Unpause;

    /// <summary>
    /// Buffer filled by ObjectsInside while an Objects request is being answered.
    /// </summary>
    StringBuilder Response;

    public ARDIServer Srv;

    // Command Queues
    List<QueuedCommand> Commands = new List<QueuedCommand>();
    /// <summary>
    /// Guards Commands between the client threads calling Command and the main thread in Update. A
    /// Mutex can be acquired again by the thread that owns it, so commands queued by
    /// ProcessWebRequest during Update do not block.
    /// </summary>
    System.Threading.Mutex QueueUpdate = new System.Threading.Mutex();

    // Handlers
    public List<CustomIPCHandler> Handlers = new List<CustomIPCHandler>();

    // ParserScripts
    private Dictionary<int, ScriptSystem2> HoldScripts = new Dictionary<int, ScriptSystem2>();

    /// <summary>
    /// Cleared in OnDestroy to end the accept loop and to tell ConnectCB that a failure comes from
    /// shutdown.
    /// </summary>
    private bool Executing = true;

    // Listening is handled asynchronously using the (otherwise mostly deprecated) BeginAcceptTcpClient call. AsynchCallback is called back when a client requests a connection
    public void Command(char TypeCode, string Command, ControlClient Orig)
    {
        QueuedCommand C = new QueuedCommand();
        C.Command = Command;
        C.Type = QueuedCommand.QCType.other;
        if (TypeCode == 'R') C.Type = QueuedCommand.QCType.request;
        if (TypeCode == 'C') C.Type = QueuedCommand.QCType.command;
        if (TypeCode == 'S') C.Type = QueuedCommand.QCType.script;
        if (TypeCode == 'H') C.Type = QueuedCommand.QCType.hold;
        if (TypeCode == 'X') C.Type = QueuedCommand.QCType.reset;
        if (TypeCode == 'W') C.Type = QueuedCommand.QCType.webrequest;
        if (TypeCode == 'A') C.Type = QueuedCommand.QCType.asset;
        if (TypeCode == 'Z') C.Type = QueuedCommand.QCType.scene;
        if (TypeCode == 'X') C.Type = QueuedCommand.QCType.activate;
        if (TypeCode == 'V') C.Type = QueuedCommand.QCType.golook;
        if (TypeCode == 'U') C.Type = QueuedCommand.QCType.routetofrom;
        if (TypeCode == 'P') C.Type = QueuedCommand.QCType.pause;
        C.Originator = Orig;
        try
        {
            QueueUpdate.WaitOne();
            Commands.Add(C);
        }
        finally
        {
            QueueUpdate.ReleaseMutex(); // Release mutex
        }
    }

    /// <summary>
    /// Fetches DataCore's ARDIServer, which ControlClient.ProcessWebRequest reads as Srv.Srv.
    /// </summary>
    private void Start()
    {
        Srv = DataCore.GetCore().GetComponent<ARDIServer>();
        Instance = this;
        StartCoroutine(RunningSocket());
    }

    /// <summary>
    /// Executing is cleared before the listener stops, so ConnectCB's exception filter swallows the
    /// aborted accept.
    /// </summary>
    private void OnDestroy()
    {
        lock (Clients)
        foreach (ControlClient C in Clients)
        {
            try
            {
                C.Socket.Close();
            }
            catch { }
        }
        StopAllCoroutines();
        Executing = false;
        ServerSocket.Stop();
    }

    /// <summary>
    /// Runs on a thread-pool thread when a connection arrives. The client's thread starts before
    /// the client is added to Clients. Awaiting is reset in finally, so the coroutine issues the
    /// next accept even after a failure.
    /// </summary>
    private void ConnectCB(IAsyncResult res)
    {   // New Client has arrived
        try
        {
            ControlClient C = new ControlClient();
            C.Socket = ServerSocket.EndAcceptTcpClient(res);            // Get The Socket
            C.Rdr = new System.IO.StreamReader(C.Socket.GetStream());   // Text Reader
            C.Wrtr = new System.IO.StreamWriter(C.Socket.GetStream());  // Text Writer
            C.Srv = this;                                               // Full Reference
            C.StartThread();
            lock (Clients) Clients.Add(C);
        }
        catch (Exception) when (!Executing) { } // The listener was stopped in OnDestroy
        finally { 
            Awaiting = false;
        }
    }

    /// <summary>
    /// Polls every half second and starts an accept whenever none is pending, so at most one
    /// connection attempt is awaited at a time.
    /// </summary>
    private IEnumerator RunningSocket()
    {
        // Setup Listening Port
        ServerSocket = new TcpListener(IPAddress.Loopback, 7444);
        ServerSocket.Start();

        Debug.Log("IPC Socket Started");    

        // Skip 1 Frame
        yield return 0;

        Awaiting = false;

        // Periodically check for new connections
        while (Executing == true)
        {
            if (Awaiting == true)
                yield return new WaitForSeconds(0.5f);
            else
            {
                Awaiting = true;
                ServerSocket.BeginAcceptTcpClient(new AsyncCallback(ConnectCB), null);
                Debug.Log("Listening for Additional IPC Connections");
            }
        }
    }

    /// <summary>
    /// Builds the slash path from just below BaseObject down to G: with BaseObject/Room/Lamp and G
    /// being Lamp, the result is Room/Lamp. If BaseObject is not an ancestor, the walk runs to the
    /// scene root; G equal to BaseObject gives an empty string.
    /// </summary>
    public string GetAbsolutePath(GameObject G)
    {
        string Path = string.Empty;

        for (Transform T = G.transform; T != null && T.gameObject != BaseObject; T = T.parent)
        {
            if (Path != string.Empty)
                Path = T.gameObject.name + "/" + Path;
            else
                Path = T.gameObject.name;
        }

        return Path;
    }

    /// <summary>
    /// Runs on the main thread each frame. It first prunes dead clients under the Clients lock,
    /// then executes every queued command in arrival order while holding QueueUpdate.
    /// </summary>
    private void Update()
    {
        // Cleanup Sockets
        lock (Clients)
        for (int i = Clients.Count - 1; i >= 0; i--)
        {
            try
            {
                ControlClient C = Clients[i];

                if (C.Socket == null)
                {
                    Clients.RemoveAt(i);
                }
                else if (C.Socket.Connected == false)
                {
                    Clients.RemoveAt(i);
                }
            }
            catch (Exception E)
            {
                Debug.Log("External Client " + Clients[i].NameToken + " Disconnected Due To " + E.Message);

                try
                {
                    Clients[i].Socket.Close();
                }
                catch { }

                Clients.RemoveAt(i);
            }
        }

        // Process any "non-passive" commands (anything that changes the scene graph)
        try
        {
            QueueUpdate.WaitOne();

            // Count is read again on each pass, so commands queued during processing, for example
            // by ProcessWebRequest, run in this same frame.
            for (int i = 0; i < Commands.Count; i++)
            {
                QueuedCommand QC = Commands[i];
                if (QC.Type == QueuedCommand.QCType.request)
                {
                    Debug.Log("New Request: " + QC.Command);

                    // Lists the whole hierarchy under BaseObject as name|depth pairs in a single
                    // reply.
                    if (QC.Command == "Objects")
                    {
                        Response = new StringBuilder();
                        foreach (Transform T in BaseObject.transform)
                            ObjectsInside(T, 0);

                        QC.Originator.SendResponse(Response.ToString());
                    }

                    string[] Parts = QC.Command.Split('|');
                    // Format is Properties|path. The reply has one CRLF-terminated line per
                    // SharedProperty under the found object, with |relative path added for
                    // properties on descendants. A missing path part throws out of the loop.
                    if (Parts[0] == "Properties")
                    {
                        GameObject Root = VEAssetHierarchy.Find(Parts[1], null);
                        StringBuilder SB = new StringBuilder();

                        if (Root != null)
                        {
                            SharedProperty[] Props = Root.GetComponentsInChildren<SharedProperty>();

                            foreach (SharedProperty P in Props)
                            {
                                SB.Append(P.Name);
                                if (P.gameObject != Root)
                                    SB.Append("|" + GetAbsolutePath(P.gameObject));
                                SB.Append("\r\n");
                            }
                        }
                        QC.Originator.SendResponse(SB.ToString());
                    }
                }

                if (QC.Type == QueuedCommand.QCType.webrequest)
                {
                    QC.Originator.ProcessWebRequest();
                }

                if (QC.Type == QueuedCommand.QCType.script)
                {
                    Debug.Log("New Script: " + QC.Command);
                    try
                    {
                        // The command is wrapped in script tags before it runs; OK is sent even
                        // when the script fails.
                        ScriptSystem2.Run(gameObject, "<script>" + QC.Command + "</script>", string.Empty);
                    }
                    catch (Exception E)
                    {
                        Debug.LogError("Unable to play script - " + E.Message);
                    }

                    QC.Originator.SendResponse("OK");
                }

                if (QC.Type == QueuedCommand.QCType.hold)
                {
                    Debug.Log("New Script: " + QC.Command);

                    // Picks the lowest free handle, so with 0 and 1 taken the reply is 2. The
                    // result of Run is kept in HoldScripts under that handle.
                    int Handle = 1;
                    for (int h = 0; h < 99999; h++)
                    {
                        if (HoldScripts.ContainsKey(h) == false)
                        {
                            Handle = h;
                            break;
                        }
                    }

                    HoldScripts.Add(Handle, ScriptSystem2.Run(gameObject, "<script>" + QC.Command + "<hold/></script>", string.Empty));
                    QC.Originator.SendResponse(Handle.ToString());
                }

                if (QC.Type == QueuedCommand.QCType.other)
                {
                    // The type character is already dropped, so handlers match on the next one:
                    // the line "?Oabc" calls HandleOther("abc") on a handler whose HandleChar is
                    // 'O'. The first handler that returns true ends the search.
                    foreach (CustomIPCHandler CH in Handlers)
                    {
                        if (CH.HandleChar == QC.Command[0] &&
                            CH.HandleOther(QC.Command.Substring(1), QC.Originator))
                            break;
                    }
                }

                // Asset, scene, golook, route and activate commands never reply, so their
                // Originator may be null; parse failures are only logged.
                if (QC.Type == QueuedCommand.QCType.asset)
                {
                    try
                    {
                        int AssetID = int.Parse(QC.Command);
                        Scene.LookAtAsset(AssetID);
                        Scene.gameObject.SetActive(true);
                        AssetSelectionUI.SetActive(false);
                    }
                    catch (Exception E)
                    {
                        Debug.Log("Error parsing AssetID as Integer: " + E.Message);
                    }
                }

                if (QC.Type == QueuedCommand.QCType.scene)
                {
                    try
                    {
                        Debug.Log("Attempting to transition to scene...");
                        int AssetID = int.Parse(QC.Command);
                        Scene.MoveToScene(AssetID, -1, false);
                        Scene.gameObject.SetActive(true);
                        AssetSelectionUI.SetActive(false);
                    }
                    catch (Exception E)
                    {
                        Debug.Log("Error parsing AssetID as Integer: " + E.Message);
                    }
                }

                if (QC.Type == QueuedCommand.QCType.golook)
                {
                    int AssetBase = -1;
                    int AssetID = -1;
                    bool Activate = false;

                    Debug.Log("Splitting Command: " + QC.Command);
                    string[] Params = QC.Command.Split('/');
                    // "12/34/1" gives MoveToScene(12, 34, true); a missing or non-numeric id
                    // leaves -1, and only an error is logged.
                    if (!int.TryParse(Params[0], out AssetBase)) AssetBase = -1;
                    if (Params.Length < 2 || !int.TryParse(Params[1], out AssetID)) AssetID = -1;
                    if (Params.Length > 2)
                    {
                        if (Params[2] == "1" || Params[2] == "true")
                            Activate = true;
                    }

                    if ((AssetBase == -1) || (AssetID == -1))
                    {
                        Debug.LogError("Error parsing AssetID as Integer: ");
                    }
                    else
                    {
                        Scene.MoveToScene(AssetBase, AssetID, Activate);
                        Scene.gameObject.SetActive(true);
                        AssetSelectionUI.SetActive(false);
                    }
                }

                if (QC.Type == QueuedCommand.QCType.routetofrom)
                {
                    try
                    {
                        Debug.Log("Attempting to route between scenes...");
                        // Splits on '/' and parses both ids; too few parts or non-numeric text
                        // throw, and the exception is logged.
                        string[] Params = QC.Command.Split('/');
                        int ToScene = int.Parse(Params[0]);
                        int FromScene = int.Parse(Params[1]);
                        Scene.GeneratePath(FromScene, ToScene);
                        Scene.gameObject.SetActive(true);
                        AssetSelectionUI.SetActive(false);
                    }
                    catch (Exception E)
                    {
                        Debug.Log("Error parsing AssetID as Integer: " + E.Message);
                    }
                }

                if (QC.Type == QueuedCommand.QCType.activate)
                {
                    try
                    {
                        int AssetID = int.Parse(QC.Command);
                        Scene.ActivateAsset(AssetID);
                    }
                    catch (Exception E)
                    {
                        Debug.Log("Error parsing AssetID as Integer: " + E.Message);
                    }
                }
            }
        }
        finally
        {
            // Runs even when a branch throws. The whole list is cleared, so any commands after the
            // failing one are discarded, and the mutex is released.
            if (Commands.Count > 0)
                Debug.Log("All Pending Commands Complete");

            Commands.Clear();
            QueueUpdate.ReleaseMutex(); // Release mutex
        }
    }

    /// <summary>
    /// Appends name|depth in pre-order, adding a '|' separator once Response is non-empty: a child
    /// A holding B yields A|0|B|1.
    /// </summary>
    public void ObjectsInside(Transform G, int Depth)
    {
        if (Response.Length > 0) Response.Append("|" + G.gameObject.name + "|" + Depth);
        else Response.Append(G.gameObject.name + "|" + Depth);

        foreach (Transform T in G)
            ObjectsInside(T, Depth + 1);
    }
}
