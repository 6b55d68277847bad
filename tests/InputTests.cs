/*
 * Drives the viewer with simulated mouse and key input and checks the outcome after set numbers of
 * frames. Every test but EscapeQuits first waits in StartShown for scene 101. Click and Drag put
 * press and release in separate frames. Positions assume the 1920 by 1080 screen that ViewerTest's
 * constructor sets.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class InputTests : ViewerTest
{
    /// <summary>
    /// The middle of that 1920 by 1080 screen; at start, Corridor's indicator lies under it.
    /// </summary>
    private static readonly Vector3 Centre = new Vector3(960, 540, 0);

    /// <summary>
    /// The mouse stays put between press and release, unlike Drag.
    /// </summary>
    private void Click(Vector3 At)
    {
        Input.MoveMouse(At);
        Input.PressMouseButton(0);
        Frames(1);
        Input.ReleaseMouseButton(0);
        Frames(1);
    }

    /// <summary>
    /// A 3 pixel move to the right while held, which the tests expect to give a yaw of 30.
    /// </summary>
    private void Drag()
    {
        Input.MoveMouse(Centre);
        Input.PressMouseButton(0);
        Frames(1);
        Input.MoveMouse(Centre + new Vector3(3, 0, 0));
        Frames(1);
        Input.ReleaseMouseButton(0);
        Frames(1);
    }

    [Fact]
    public void DraggingTurnsTheViewAndOpensNoLink()
    {
        StartShown();
        Drag();

        // The drag ends over Corridor, so no blur and scene 101 still shown 30 frames later mean
        // releasing after a drag follows no link.
        Assert.Equal(30, Viewer.MouseMovementHandler.Yaw, 3);
        Assert.Equal(BlurControl.BlurState.None, Viewer.BlurManager.State);
        Frames(30);
        Assert.Equal(101, Viewer.currentScene.ARDIID);
    }

    [Fact]
    public void DraggingTheCameraListLocksTheViewUntilTheDragEnds()
    {
        StartShown();
        // With the list's lock taken, the same drag must leave yaw at 0; after EndDrag it turns to
        // 30 again.
        MouseLock Lock = GameObject.Find("CameraList").GetComponent<MouseLock>();
        Lock.OnDrag();
        Drag();
        Assert.Equal(0, Viewer.MouseMovementHandler.Yaw, 3);

        Lock.EndDrag();
        Drag();
        Assert.Equal(30, Viewer.MouseMovementHandler.Yaw, 3);
    }

    [Fact]
    public void HoverShowsTheTitleAndLeavingHidesIt()
    {
        StartShown();
        // Moving to y 1000 leaves Corridor, which must hide its title and clear the selection.
        Indicator Link = Asset("Corridor").GetComponent<Indicator>();
        Input.MoveMouse(Centre);
        Frames(1);
        Assert.True(Link.Title.activeSelf);
        Assert.Equal(Link.gameObject, Viewer.SelectedObject);

        Input.MoveMouse(new Vector3(960, 1000, 0));
        Frames(1);
        Assert.False(Link.Title.activeSelf);
        Assert.Null(Viewer.SelectedObject);
    }

    [Fact]
    public void ClickingALinkWalksToThatScene()
    {
        StartShown();
        // With Corridor's scene removed, a click on its link starts no blur; once it is put back,
        // the click starts BlurIn and moves the camera forward before 102 is shown.
        Scene360.Scene Corridor = Viewer.Scenes[1];
        Viewer.Scenes.Remove(Corridor);
        Click(Centre);
        Assert.Equal(BlurControl.BlurState.None, Viewer.BlurManager.State);

        Viewer.Scenes.Add(Corridor);
        Click(Centre);
        Assert.Equal(BlurControl.BlurState.BlurIn, Viewer.BlurManager.State);
        Frames(10);
        Assert.True(Viewer.MouseMovementHandler.transform.position.z > 0.1f);

        Until(() => Shown(102));
        // Assert.Equal goes through Vector3.Equals, so the position must be exactly zero, not
        // within the approximate ==.
        Assert.Equal(Vector3.zero, Viewer.MouseMovementHandler.transform.position);
        Assert.NotNull(Asset("Valve 7"));
    }

    [Fact]
    public void ClickingAnAssetOpensItsElement()
    {
        StartShown();
        // This yaw and pitch aim the centre at Fire Panel; one frame applies them before the
        // click.
        Viewer.MouseMovementHandler.Yaw = 85;
        Viewer.MouseMovementHandler.Pitch = 5;
        Frames(1);
        Click(Centre);

        AR2DElement Element = Asset("Fire Panel").GetComponentInChildren<AR2DElement>();
        Until(() => Element.IsOpen);
        Assert.Equal(202, Element.ActiveARDIID);
        Assert.Equal("Fire Panel", Element.GetComponent<TextMesh>().text);

        // A title hidden by hand must stay hidden while the mouse still points at the panel.
        Indicator Panel = Asset("Fire Panel").GetComponent<Indicator>();
        Panel.Title.SetActive(false);
        Frames(1);
        Assert.False(Panel.Title.activeSelf);
    }

    [Fact]
    public void F12SavesAScreenshotOfTheScreensSize()
    {
        StartShown();
        Input.PressKey(KeyCode.F12);
        Frames(1);

        // The harness makes Folder the working directory, where F12 writes the file.
        using (FileStream F = File.OpenRead(Path.Combine(Folder, "Screenshot.png")))
        {
            StbImageSharp.ImageInfo? Info = StbImageSharp.ImageInfo.FromStream(F);
            Assert.Equal(1920, Info.Value.Width);
            Assert.Equal(1080, Info.Value.Height);
        }
    }

    [Fact]
    public void EscapeQuits()
    {
        // Player.Run must return after Escape for the assertion to be reached.
        Start();
        Input.PressKey(KeyCode.Escape);
        Player.Run();
        Assert.True(Application.QuitRequested);
    }
}
