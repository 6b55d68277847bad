/*
 * Exercises the viewer's IPC port 7444 from outside: HTTP GETs through Http and FromPage, and
 * newline-ended commands over a TcpClient through Line. Both wait through Await, which steps
 * frames until the reply arrives, and Until then steps more frames until the viewer reaches the
 * expected state. Scene ids 101 to 103 and asset ids 202 and 203 come from the site folder served
 * by the in-process SiteServer.
 */
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class IpcTests : ViewerTest
{
    /// <summary>
    /// The line OEping reaches HandleOther as ping, since the reply is PING rather than OEPING.
    /// </summary>
    private class Echo : CustomIPCHandler
    {
        public Echo()
        {
            HandleChar = 'E';
        }

        public override bool HandleOther(string Command, ControlClient Client)
        {
            Client.SendResponse(Command.ToUpper());
            return true;
        }
    }

    private AR2DElement Element(string Name)
    {
        return Asset(Name).GetComponentInChildren<AR2DElement>();
    }

    [Fact]
    public void SceneRequestMovesToThatScene()
    {
        StartShown();
        Assert.Equal("OK", Http("scene?id=102"));
        Until(() => Shown(102));
        Assert.True(Asset("Exit").GetComponent<Indicator>().HasDetail);
        Assert.Equal(4, Viewer.currentScene.hotspots.Count);

        // Scene 103 is pointed at a texture that does not exist: the move logs Couldn't access and
        // the viewer stays on 102, and can still move to 101 afterwards.
        Viewer.Scenes[2].TextureName = "/missing.png";
        Http("scene?id=103");
        Until(() => Logged.Contains("Couldn't access"));
        Until(() => Shown(102));
        Http("scene?id=101");
        Until(() => Shown(101));
    }

    [Fact]
    public void ShowRequestTurnsToTheAsset()
    {
        StartShown();
        // show only turns the camera to the asset and leaves its element closed, unlike activate
        // or golookat with activate=1.
        Assert.Equal("OK", Http("show?id=202"));
        Until(() => Facing(Asset("Fire Panel")));
        Assert.False(Element("Fire Panel").IsOpen);
    }

    [Fact]
    public void GoLookAtWithActivateGoesToTheSceneTurnsToTheAssetAndOpensIt()
    {
        StartShown();
        Assert.Equal("OK", Http("golookat?sceneid=102&assetid=203&activate=1"));
        Until(() => Shown(102) && Facing(Asset("Valve 7")) && Element("Valve 7").IsOpen);
    }

    [Fact]
    public void ActivateRequestOpensTheAsset()
    {
        StartShown();
        Assert.Equal("OK", Http("activate?id=202"));
        Until(() => Element("Fire Panel").IsOpen);
        Assert.Equal("Fire Panel", Element("Fire Panel").GetComponent<TextMesh>().text);
    }

    [Fact]
    public void RouteRequestPlaysThePathToTheEnd()
    {
        StartShown();
        // ExploringPath and the skip button hold while the route plays; at 103 both the button and
        // the movement lock are cleared, and a non-empty Content on Scenes[1] shows the middle
        // scene was loaded on the way.
        Assert.Equal("OK", Http("route?scenefrom=101&sceneto=103"));
        Until(() => Viewer.ExploringPath);
        Assert.True(Viewer.SkipPathBtn.activeSelf);

        Until(() => Shown(103));
        Assert.NotEqual(string.Empty, Viewer.Scenes[1].Content);
        Assert.False(Viewer.SkipPathBtn.activeSelf);
        Assert.False(Viewer.MouseMovementHandler.LockMovement);
    }

    [Fact]
    public void SkipToDestinationLeavesOutTheStepsBetween()
    {
        StartShown();
        Http("route?scenefrom=101&sceneto=103");
        Until(() => Viewer.ExploringPath);
        // Skipping goes straight to 103, so Scenes[1]'s Content stays empty.
        Viewer.SkipToDestination();

        Until(() => Shown(103));
        Assert.Equal(string.Empty, Viewer.Scenes[1].Content);
    }

    [Fact]
    public void SetServerConnectsToTheNewServerAndServerAnswersIt()
    {
        StartShown();
        // The same server under another host name, so a change of server shows in the server reply
        // and in PlayerPrefs without a second server running.
        string Other = Host.Replace("localhost", "127.0.0.1");
        Assert.Equal("OK", Http("setserver?server=" + Other));
        Assert.Equal(Other, Http("server"));
        // Lobby is scene 101's name; a second log line for it (Split gives 3 parts) means the
        // scenes were loaded again from the new server.
        Until(() => Logged.Split("Scene 101: Lobby").Length == 3);
        Assert.Equal(Other, PlayerPrefs.GetString("VEServerName"));

        // A setserver sent with a foreign Origin or a cross-site Sec-Fetch-Site gets 500 and
        // leaves the server unchanged; an Origin equal to the current server is accepted.
        Assert.Equal(HttpStatusCode.InternalServerError, FromPage("setserver?server=" + Host, "Origin", "http://elsewhere.example"));
        Assert.Equal(HttpStatusCode.InternalServerError, FromPage("setserver?server=" + Host, "Sec-Fetch-Site", "cross-site"));
        Assert.Equal(Other, Http("server"));
        Assert.Equal(HttpStatusCode.OK, FromPage("setserver?server=" + Host, "Origin", "http://" + Other));
        Assert.Equal(Host, Http("server"));
    }

    /// <summary>A GET on the IPC port as a browser sends it for a page, with one of its headers.</summary>
    private HttpStatusCode FromPage(string Resource, string Header, string Value)
    {
        using (HttpClient Client = new HttpClient())
        {
            Client.DefaultRequestHeaders.Add(Header, Value);
            return Await(Client.GetAsync("http://127.0.0.1:7444/" + Resource)).StatusCode;
        }
    }

    [Fact]
    public void LineCommandsListObjectsAndProperties()
    {
        StartShown();
        using (TcpClient Client = new TcpClient("127.0.0.1", 7444))
        {
            // RObjects answers on one line with | between its fields; RProperties|Base answers on
            // two lines, so Line is told to read 2.
            Assert.Equal("Main Camera|0|Sphere|0", Line(Client, "RObjects"));
            Assert.Equal("View|Main Camera\nPanorama|Sphere", Line(Client, "RProperties|Base", 2));
        }
    }

    [Fact]
    public void ScriptLinesRunAndHoldScriptsGetHandles()
    {
        StartShown();
        using (TcpClient Client = new TcpClient("127.0.0.1", 7444))
        {
            // S runs the script at once and answers OK, leaving no ScriptSystem2 on the viewer. H
            // answers with a handle, 0 first and 1 for the next H, and both held scripts end up as
            // ScriptSystem2 components under the viewer.
            Assert.Equal("OK", Line(Client, "S<scriptperspective target=\"*Fire Panel\" angle=\"auto\"/>"));
            Until(() => Facing(Asset("Fire Panel")));
            Assert.Null(Viewer.GetComponent<ScriptSystem2>());

            Assert.Equal("0", Line(Client, "H<scriptperspective target=\"*Corridor\" angle=\"auto\"/>"));
            Assert.Equal("1", Line(Client, "H"));
            Until(() => Facing(Asset("Corridor")));
            Assert.Equal(2, Viewer.GetComponentsInChildren<ScriptSystem2>().Length);
        }
    }

    [Fact]
    public void RegisteredHandlerAnswersItsLines()
    {
        StartShown();
        // A handler added after start already receives the next line on the port.
        Viewer.GetComponent<LocalIPCServer>().Handlers.Add(new Echo());
        using (TcpClient Client = new TcpClient("127.0.0.1", 7444))
            Assert.Equal("PING", Line(Client, "OEping"));
    }

    [Fact]
    public void UnknownSceneShowsTheFailureIcon()
    {
        StartShown();
        // An id with no scene fires the Failed trigger and starts no blur, as checked right after
        // the reply.
        Http("scene?id=999");
        Assert.Contains("Failed", Viewer.FailureIcon.GetComponent<Animator>().Triggers);
        Assert.Equal(BlurControl.BlurState.None, Viewer.BlurManager.State);
    }

    [Fact]
    public void NonNumericIdsAndMalformedScriptsAreRefused()
    {
        StartShown();
        // A non-numeric id and a truncated script tag both still get OK, with the failure only in
        // the log; 30 frames later scene 101 is still shown.
        Assert.Equal("OK", Http("scene?id=abc"));
        Assert.Contains("Error parsing AssetID as Integer", Logged);
        using (TcpClient Client = new TcpClient("127.0.0.1", 7444))
            Assert.Equal("OK", Line(Client, "S<scriptperspective"));
        Assert.Contains("Unable to play script", Logged);
        Frames(30);
        Assert.True(Shown(101));
    }
}
