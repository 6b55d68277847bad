using System;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using WebServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the example's scene on the stand-in engine against the web server
/// replacement, which runs in process on a free port, then steps frames.
/// </summary>
public abstract class ViewerTest : IDisposable
{
    private static int Port;
    protected static string Host => "localhost:" + Port;
    protected Scene360 Viewer;
    private readonly StringWriter Log = new StringWriter();
    private readonly TextWriter Out;

    /// <summary>What the viewer has logged; read under the console writer's lock, as threads log too.</summary>
    protected string Logged
    {
        get { lock (Out) return Log.ToString(); }
    }
    protected readonly string Folder = Directory.CreateTempSubdirectory("viewer").FullName;
    private readonly TextWriter OriginalOut = Console.Out;

    static ViewerTest()
    {
        // The server replacement runs in this process, on pool threads that block, as the test's
        // own thread does: at the default minimum the pool waits up to a second before it adds a
        // thread, and a reply that comes that late misses a transition.
        ThreadPool.SetMinThreads(32, 32);
        TcpListener Probe = new TcpListener(System.Net.IPAddress.Loopback, 0);
        Probe.Start();
        Port = ((System.Net.IPEndPoint)Probe.LocalEndpoint).Port;
        Probe.Stop();
        new SiteServer(Path.Combine(AppContext.BaseDirectory, "site")).Start(Port);
    }

    protected ViewerTest()
    {
        Player.Reset();
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Folder);
        PlayerPrefs.Unload();
        Screen.SetResolution(1920, 1080, true);
        Directory.SetCurrentDirectory(Folder);
        Out = TextWriter.Synchronized(Log);
        Console.SetOut(Out);
    }

    public void Dispose()
    {
        Player.Reset();
        Console.SetOut(OriginalOut);
    }

    /// <summary>Starts the viewer as if run with these command line arguments.</summary>
    protected Scene360 Start(params string[] Args)
    {
        string[] CommandLine = new string[Args.Length + 1];
        CommandLine[0] = "Example";
        Args.CopyTo(CommandLine, 1);
        typeof(Environment).GetField("s_commandLineArgs", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, CommandLine);
        Viewer = Program.BuildScene();
        return Viewer;
    }

    /// <summary>Starts on the server and waits until the first scene is shown.</summary>
    protected Scene360 StartShown(params string[] Args)
    {
        Start(Args.Length > 0 ? Args : new[] { "--server", Host });
        Until(() => Shown(101));
        return Viewer;
    }

    /// <summary>The scene is loaded, its hotspots named from the server and no transition runs.</summary>
    protected bool Shown(int SceneID)
    {
        return Viewer.currentScene != null && Viewer.currentScene.ARDIID == SceneID
            && Viewer.BlurManager.State == BlurControl.BlurState.None && !Viewer.ExploringPath
            && Viewer.currentScene.hotspots.TrueForAll(h => h.Indicator.activeSelf)
            && !Viewer.MouseMovementHandler.Rotating;
    }

    protected void Frames(int Count)
    {
        for (int i = 0; i < Count; i++)
            Player.Frame(1f / 60);
    }

    /// <summary>
    /// Steps frames until the condition holds, about 60 a second as Player.Run does: faster, a
    /// blur-out can end before the server's reply that names the hotspots arrives.
    /// </summary>
    protected void Until(Func<bool> Condition, double Seconds = 10)
    {
        DateTime End = DateTime.Now.AddSeconds(Seconds);
        while (!Condition())
        {
            if (DateTime.Now >= End)
                Assert.Fail("Timed out; log:\n" + Logged);
            Player.Frame(1f / 60);
            Thread.Sleep(16);
        }
    }

    protected T Await<T>(Task<T> Reply)
    {
        Until(() => Reply.IsCompleted);
        return Reply.Result;
    }

    /// <summary>An HTTP GET on the viewer's IPC port.</summary>
    protected string Http(string Resource)
    {
        using (HttpClient Client = new HttpClient())
            return Await(Client.GetStringAsync("http://127.0.0.1:7444/" + Resource));
    }

    /// <summary>Sends a line on the viewer's IPC port and gives the reply's lines.</summary>
    protected string Line(TcpClient Client, string Text, int Lines = 1)
    {
        StreamWriter W = new StreamWriter(Client.GetStream());
        W.Write(Text + "\n");
        W.Flush();
        StreamReader R = new StreamReader(Client.GetStream());
        string Reply = Await(R.ReadLineAsync());
        for (int i = 1; i < Lines; i++)
            Reply += "\n" + Await(R.ReadLineAsync());
        return Reply;
    }

    protected GameObject Asset(string Name)
    {
        GameObject G = GameObject.Find(Name);
        Assert.NotNull(G);
        return G;
    }

    /// <summary>The main camera looks at the object's collider.</summary>
    protected bool Facing(GameObject Target)
    {
        Transform Cam = Viewer.MouseMovementHandler.transform;
        Vector3 To = (Target.GetComponent<Collider>().bounds.center - Cam.position).normalized;
        return !Viewer.MouseMovementHandler.Rotating && Vector3.Dot(Cam.forward, To) > 0.999f;
    }
}
