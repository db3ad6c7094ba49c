/*
 * xUnit tests for the other scene scripts: the car shadow on a tilted ground and behind a wall,
 * the sea and waterfall scrolling, the splash screen's scaling, analytics hit and level load, and
 * the menu's sign-in. Each test first clears the shared scene.
 */
using UnityEngine;
using Xunit;

public class SceneTests
{
    [Theory]
    [InlineData(9, false)]
    [InlineData(0, true)]
    public void ShadowLiesOnTheGroundAndHidesBehindAWall(int wallLayer, bool shows)
    {
        var car = CarTests.Race();
        // A ground tilted across the car, 0.2 up: the two hits lie 0.2 up on average.
        var ground = GameObject.Find("ground").transform;
        // The ground is y = 0.2 + tan 10° · x, about 0.34 under the right wheels and 0.06 under
        // the left.
        ground.position = new Vector3(0, 0.2f, 0);
        ground.rotation = Quaternion.Euler(0, 0, 10);
        Engine.Step(1);
        Assert.True(car.shadow_show);
        // Only the layer differs between the cases: the test expects a layer 9 wall to hide the
        // shadow and a layer 0 wall to leave it showing.
        CarTests.Plane("wall", wallLayer, new Vector3(0, 1, -3), new Vector3(90, 0, 0));
        Engine.Step(1);
        var shadow = car.transform.Find("shadow");
        // The shadow height is expected to be 0.23 with or without the wall.
        Assert.Equal(0.23f, shadow.position.y, 3);
        Assert.Equal(shows, car.shadow_show);
        Assert.Equal(shows, ((MeshRenderer)shadow.GetComponent(typeof(MeshRenderer))).enabled);
    }

    [Fact]
    public void SeaAndWaterfallScrollAndWrap()
    {
        CarTests.Race();
        Engine.Step(20);
        // 20 steps of 0.033 times speeds 1.5, 2 and 3: 0.99, then 1.32 and 1.98 wrapped past 1.
        var sea = GameObject.Find("sea").transform.renderer.material;
        Assert.Equal(0.99f, sea.mainTextureOffset.y, 3);
        Assert.Equal(0.32f, sea.GetTextureOffset("_Detail").y, 3);
        Assert.Equal(0.98f, GameObject.Find("waterfall").transform.renderer.material.mainTextureOffset.y, 3);
    }

    [Fact]
    public void SplashScalesLogsItsScreenAndLoadsTheMenuAfter150Frames()
    {
        Engine.Clear();
        WWW.sent.Clear();
        Application.loadedLevel = 0;
        Screen.width = 1920;
        Screen.height = 1080;
        var splash = Program.SplashScene();
        // After 151 steps level 0 is still loaded and exactly one analytics hit has gone out.
        Engine.Step(151);
        Assert.Equal(0, Application.loadedLevel);
        // 0.5 × 2 × 1920 / 1080 ≈ 1.778: the starting y of 2, halved, times the aspect ratio.
        Assert.Equal(0.5f * 2 * 1920 / 1080, splash.ScaleTarget.localScale.y, 3);
        Assert.Equal(new object[] { "com.example.race.store1", "Race Store1", "UA-0000000-2" }, new object[] { PRSettings.bundleID, PRSettings.appName, PRSettings.propertyID });
        // The expected URL takes clientID from PRSettings because the test does not set it; the
        // space in Race Store1 is escaped to %20.
        Assert.Equal("http://www.google-analytics.com/collect?v=1&tid=UA-0000000-2&cid=" + PRSettings.clientID
            + "&t=screenview&an=Race%20Store1&aid=com.example.race.store1&av=1.2.3&sr=1920x1080&cd=Splash", Assert.Single(WWW.sent));
        // The 152nd step loads level 1.
        Engine.Step(1);
        Assert.Equal(1, Application.loadedLevel);
    }

    [Theory]
    [InlineData(true, 1)]
    [InlineData(false, 0)]
    public void MenuSignsInAndShowsBoardsOnlyWhenSignedIn(bool signedIn, int expected)
    {
        Engine.Clear();
        // Social's statics outlive Engine.Clear, so both the flag and the counters are set before
        // the scene is built.
        Social.accountSignedIn = signedIn;
        Social.leaderboardShown = Social.achievementsShown = 0;
        var menu = Program.MenuScene();
        Engine.Step(1);
        Assert.Equal(expected, PlayerPrefs.GetInt("Authenticated"));
        menu.ShowLeaderboard();
        menu.ShowAchievements();
        Assert.Equal(expected, Social.leaderboardShown);
        Assert.Equal(expected, Social.achievementsShown);
    }
}
