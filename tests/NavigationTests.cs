/*
 * Drives the viewer's navigation features and checks where the view ends up. Each test starts a
 * viewer through the ViewerTest base, triggers a move, then polls with Until for the shown scene
 * and the asset faced. A move can come from the popup, a camera button, a direct call, web comms
 * or an HTTP route request. Several tests share one expectation: asset 203 is viewed from scene
 * 102 facing "Valve 7".
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class NavigationTests : ViewerTest
{
    [Fact]
    public void GoToAssetAsksForStartSceneThenTargetAndWalksThere()
    {
        StartShown();
        GoToAsset Go = GameObject.Find("GoToAsset").GetComponent<GoToAsset>();
        PopupTextEntry Popup = Go.PopupText;

        // GetRoute opens the popup already filled with "101" as the start scene. Submitting it
        // keeps the same popup open and reuses it for the target prompt with an empty field, and
        // the test advances one frame before checking that second prompt.
        Go.GetRoute();
        Assert.True(Popup.gameObject.activeSelf);
        Assert.Equal("101", Popup.EntryField.text);
        Popup.Submit();
        Frames(1);
        Assert.True(Popup.gameObject.activeSelf);
        Assert.Equal("Enter the ARDIID of the Target Asset:", Popup.Prompt.text);
        Assert.Equal(string.Empty, Popup.EntryField.text);

        Popup.EntryField.text = "203";
        Popup.Submit();
        // The popup must close as soon as the target is submitted, while the move itself finishes
        // over later frames, hence the Until.
        Assert.False(Popup.gameObject.activeSelf);
        Until(() => Shown(102) && Facing(Asset("Valve 7")));
    }

    [Fact]
    public void GoToAssetStopsOnAnInvalidStartScene()
    {
        StartShown();
        GoToAsset Go = GameObject.Find("GoToAsset").GetComponent<GoToAsset>();
        Go.GetRoute();
        // A scene name instead of an identifier must close the popup and log an error rather than
        // go on to the target prompt.
        Go.PopupText.EntryField.text = "lobby";
        Go.PopupText.Submit();
        Frames(2);
        Assert.False(Go.PopupText.gameObject.activeSelf);
        Assert.Contains("Error, not a valid Scene ARDIID", Logged);
    }

    [Fact]
    public void CameraListShowsAButtonPerSceneThatMovesThere()
    {
        StartShown();
        CameraList List = GameObject.Find("CameraList").GetComponent<CameraList>();
        List.FindCamerasFor(203);
        // The second call with the same asset must not add another button, so exactly one button
        // is expected after the repeat.
        List.FindCamerasFor(203);
        Until(() => List.GetComponentsInChildren<CameraSelectButton>().Length == 1);

        CameraSelectButton Button = List.GetComponentInChildren<CameraSelectButton>();
        Assert.Equal("Corridor", Button.GetComponentInChildren<Text>().text);
        Button.ClickIt();
        Assert.False(List.gameObject.activeSelf);
        Until(() => Shown(102) && Facing(Asset("Valve 7")));
    }

    [Fact]
    public void MoveToAssetJumpsAndNavigateToAssetWalks()
    {
        StartShown();
        // MoveToAsset jumps straight to the viewing scene, while NavigateToAsset is expected to
        // set ExploringPath first and only later reach scene 103 facing "Main Pump".
        Viewer.MoveToAsset(203);
        Until(() => Shown(102) && Facing(Asset("Valve 7")));

        Viewer.NavigateToAsset(201);
        Until(() => Viewer.ExploringPath);
        Until(() => Shown(103) && Facing(Asset("Main Pump")));
    }

    [Fact]
    public void NavigateToAssetBeforeAnySceneIsShownJumpsThere()
    {
        Start("--server", Host);
        Until(() => Viewer.FirstScene != -1);
        // Breaking the first scene's texture makes its load fail, so no scene is shown when
        // NavigateToAsset runs, and the viewer must jump to the asset instead of walking.
        Viewer.Scenes[0].TextureName = "/missing.png";
        Until(() => Logged.Contains("Couldn't access"));

        Viewer.NavigateToAsset(203);
        Until(() => Shown(102) && Facing(Asset("Valve 7")));
    }

    [Fact]
    public void SetServerAndAssetStartsAtTheAssetAndRemoteControlMoves()
    {
        Start();
        Frames(1);
        VEWebComms Comms = Viewer.GetComponent<VEWebComms>();
        // SetServerAndAsset takes one "host|asset" string, and RemoteControl takes
        // "location|host|scene".
        Comms.SetServerAndAsset(Host + "|203");
        Until(() => Shown(102) && Facing(Asset("Valve 7")));

        Comms.RemoteControl("location|" + Host + "|101");
        Until(() => Shown(101));
    }

    [Fact]
    public void RoutePathStepsLookAtEachNextSceneThenTheAsset()
    {
        StartShown();
        Viewer.GeneratePath(201, 101);
        Until(() => Viewer.ExploringPath);

        // The walk from scene 101 to asset 201 gives one step per scene: 101 looks at 102, 102
        // looks at 103, and 103 looks at the asset 201 itself.
        Assert.Equal(new[] { 101, 102, 103 }, Viewer.Path.ConvertAll(p => p.Scene));
        Assert.Equal(new[] { 102, 103, 201 }, Viewer.Path.ConvertAll(p => p.LookAtAssetID));
    }

    [Fact]
    public void FailedRouteTeleportsToTheTargetScene()
    {
        StartShown();
        // An unknown start scene makes the route fail, and the viewer must still reach the target
        // by teleporting and say so in the log.
        Http("route?scenefrom=999&sceneto=103");
        Until(() => Shown(103));
        Assert.Contains("Teleporting instead", Logged);
        Assert.Equal(string.Empty, Viewer.Scenes[1].Content);
    }

    [Fact]
    public void RouteToAnAssetNoSceneViewsShowsTheFailureIcon()
    {
        StartShown();
        // For asset 299 no scene views it, so the failure icon's Animator must get the "Failed"
        // trigger with loading hidden and no path being explored.
        Viewer.GeneratePath(299, 101);
        Until(() => Viewer.FailureIcon.GetComponent<Animator>().Triggers.Contains("Failed"));
        Assert.False(Viewer.LoadingIcon.activeSelf);
        Assert.False(Viewer.ExploringPath);
    }
}
