/*
 * Starts the viewer with different command-line arguments and checks the scenes loaded, the screen
 * setup, the starting view and the cameras in use. Tests that start twice call Player.Reset
 * between runs. The last test launches the example program as a separate dotnet process and
 * queries its local HTTP endpoint.
 */
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using UnityEngine;
using Xunit;

public class StartTests : ViewerTest
{
    [Fact]
    public void ServerArgumentLoadsFirstSceneWithNamedHotspotsSignsAndAlerts()
    {
        StartShown("--server", Host);

        Assert.Equal(new[] { "Lobby", "Corridor", "Pump Room" }, Viewer.Scenes.ConvertAll(s => s.Name));
        Assert.NotNull(Asset("Fire Panel").GetComponent<MeshCollider>().sharedMesh);
        Assert.True(Asset("Corridor").GetComponent<Indicator>().IsLink);
        Assert.Equal(102, Asset("Corridor").GetComponent<Indicator>().ARDIID);
        Indicator Sign = Asset("Reception").GetComponent<Indicator>();
        Assert.True(Sign.HasDetail);
        // The detail text keeps its "\r\n" break as given, and passing true also searches inactive
        // children, so a hidden detail is still found.
        Assert.Equal("Visitors sign in here and collect a \r\nbadge before entering the plant.", Sign.DetailBG.GetComponentInChildren<TextMesh>(true).text);
        Until(() => Logged.Contains("Alert on asset 201: Pressure above limit"));
    }

    [Fact]
    public void StartsOnTheServerSavedByTheLastRun()
    {
        StartShown("--server", Host);
        // The second Start has no --server but must still show scene 101, so the server has to
        // come from what the first run saved.
        Player.Reset();
        PlayerPrefs.Unload();

        Start();
        Until(() => Shown(101));
    }

    [Fact]
    public void ScreenArgumentsSetResolutionWindowAndMonitor()
    {
        Start("--res", "800x600", "--window", "--screen", "2");
        Frames(1);
        Assert.Equal(800, Screen.width);
        Assert.Equal(600, Screen.height);
        Assert.False(Screen.fullScreen);
        // The one-based "--screen 2" is stored as the zero-based monitor 1.
        Assert.Equal(1, PlayerPrefs.GetInt("UnitySelectMonitor"));

        Player.Reset();
        // "wide" is not a width-by-height value, so the switch is refused with a log entry and the
        // width stays 800 from the previous run.
        Start("--res", "wide", "--fs");
        Frames(1);
        Assert.Contains("Unable to switch to user-provided resolution", Logged);
        Assert.Equal(800, Screen.width);
    }

    [Fact]
    public void AssetArgumentStartsInTheSceneThatViewsItFacingIt()
    {
        Start("--server", Host, "--asset", "203");
        Until(() => Shown(102) && Facing(Asset("Valve 7")));
    }

    [Fact]
    public void ScriptArgumentTurnsTheViewToTheHotspot()
    {
        Start("--server", Host, "--script", "<scriptperspective target=\"*Fire Panel\" angle=\"auto\"/>");
        Until(() => Shown(101) && Facing(Asset("Fire Panel")));
    }

    [Fact]
    public void IglooArgumentSwitchesToTheIglooCameraPicksAlongItsControllerAndRunsScripts()
    {
        // In igloo mode the first igloo camera must be active, with the default camera and its
        // AudioListener turned off. Scripts must still turn the view, and a hotspot title is
        // expected to show one frame later.
        Start("--server", Host, "--igloo", "--script", "<scriptperspective target=\"*Fire Panel\" angle=\"auto\"/>");
        Until(() => Shown(101) && Facing(Asset("Fire Panel")));
        Assert.DoesNotContain("Exception", Logged);
        Assert.True(Viewer.IglooCameras[0].activeSelf);
        Assert.False(Viewer.DefaultCamera.enabled);
        Assert.False(Viewer.DefaultCamera.GetComponent<AudioListener>().enabled);

        Frames(1);
        Assert.True(Asset("Corridor").GetComponent<Indicator>().Title.activeSelf);
    }

    [Fact]
    public void StartProgramRunsTheViewerAndAnswersOnItsPort()
    {
        string Example = Path.Combine(System.AppContext.BaseDirectory, "Example.dll");
        // The path is quoted in case it contains spaces. XDG_DATA_HOME points at the test's
        // Folder, so the child's per-user data goes there.
        ProcessStartInfo Info = new ProcessStartInfo("dotnet", "\"" + Example + "\" --server " + Host);
        Info.RedirectStandardOutput = true;
        Info.RedirectStandardInput = true;
        Info.Environment["XDG_DATA_HOME"] = Folder;
        using (Process P = Process.Start(Info))
        {
            try
            {
                string Out;
                // Standard output is read until a line starting "Requesting IDs". A null line
                // means the process ended without printing it, and the port then serves the server
                // address that was passed in.
                while ((Out = P.StandardOutput.ReadLine()) != null && !Out.StartsWith("Requesting IDs"))
                {
                }
                Assert.NotNull(Out);
                using (HttpClient Client = new HttpClient())
                    Assert.Equal(Host, Client.GetStringAsync("http://127.0.0.1:7444/server").Result);
            }
            finally
            {
                // Killing the process in finally keeps it from outliving the test even when an
                // assertion fails.
                P.Kill();
            }
        }
    }
}
