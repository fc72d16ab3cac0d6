/*
 * Each test builds a screen with World.Scene, which resets the static input values and starts the
 * host on that scene. Time then passes through Host.Wait and taps through Host.Tap. The results
 * are read from Engine.SceneName, the printed lines and GameObject.Find. The waits bracket
 * timings: a tap that comes too early is ignored, and a scene change lands 0.35 seconds after the
 * press.
 */
using UnityEngine;
using Xunit;

/// <summary>The screens before a level, each through the player's own scene builder.</summary>
public class ScreenTests
{
    [Fact]
    public void StartMoviePlaysTheWelcomeAndGoesToTheTitleAfterItsLength()
    {
        World.Scene("start");
        // The movie is still playing at 4.25 seconds and has handed over to the title by 4.35. The
        // welcome cue is logged with its time stamp, 0.02.
        Host.Wait(4.25f);
        Assert.True(World.Printed("[0.02] ♪ welcome"));
        Assert.Equal("start", Engine.SceneName);
        Host.Wait(0.1f);
        Assert.Equal("title", Engine.SceneName);
        // Once the title is loaded, the fade has cleared to alpha 0.
        Assert.Equal(0, FadeScene.Fade.alpha);
    }

    [Fact]
    public void TapOnTheStartMovieGoesToTheTitleAtOnce()
    {
        World.Scene("start");
        Host.Wait(2);
        // A tap changes the scene within the same call, with no wait. The load is logged at 2.02,
        // the time of the tap.
        Host.Tap(new Vector2(100, 100));
        Assert.Equal("title", Engine.SceneName);
        Assert.True(World.Printed("[2.02] scene title loaded"));
    }

    [Fact]
    public void TitleButtonLoadsTheChooserOnlyOnceItHasArrived()
    {
        World.Scene("title");
        Host.Wait(1);
        // A tap one second in is ignored, and the scene is still the title a second later. The tap
        // at 2.5 seconds plays the press cue and reaches the chooser 0.35 seconds later.
        Host.Tap(Host.PointOf("Button"));
        Host.Wait(1);
        Assert.Equal("title", Engine.SceneName);
        Host.Wait(0.5f);
        Host.Tap(Host.PointOf("Button"));
        Assert.True(World.Printed("♪ press"));
        Host.Wait(0.35f);
        Assert.Equal("choose", Engine.SceneName);
        Host.Wait(0.5f);
        Assert.True(World.Printed("♪ bgm stops"));
    }

    [Fact]
    public void TitleRideChangesLookAsItsTriggersPassTheBoat()
    {
        World.Scene("title");
        // The seed makes the ride open with look 1; look 2 brings the rain, look 3 ends it.
        Host.Wait(10);
        Assert.False(World.Printed("♪ rain_start"));
        Host.Wait(10);
        Assert.True(World.Printed("♪ rain (loop)"));
        Host.Wait(20);
        Assert.True(World.Printed("♪ rain_stop"));
        Assert.True(GameObject.Find("Star"));
    }

    [Fact]
    public void MenuButtonLoadsTheChooserOnlyOnceItHasArrived()
    {
        World.Scene("menu");
        Host.Wait(1);
        // This tap, one second in, is ignored, and the menu is still shown at 3.5 seconds.
        Host.Tap(Host.PointOf("Button"));
        Host.Wait(2.5f);
        Assert.Equal("menu", Engine.SceneName);
        Host.Tap(Host.PointOf("Button"));
        Host.Wait(0.35f);
        Assert.Equal("choose", Engine.SceneName);
    }

    [Fact]
    public void ChooserLoadsTheTappedLevelOnceThroughItsMessage()
    {
        World.Scene("choose");
        Assert.True(World.Printed("♪ background (loop)"));
        Host.Tap(Host.PointOf("Scene2"));
        // The second tap comes before the load, yet only one press cue is counted.
        Host.Tap(Host.PointOf("Scene2"));
        Assert.Equal(1, World.Count("♪ press"));
        Host.Wait(0.35f);
        Assert.Equal("Scene2", Engine.SceneName);
    }

    [Fact]
    public void ChooserShowsTheLevelsLockedUntilTheUnlockIsBought()
    {
        World.Scene("choose");
        Host.Wait(1);
        Assert.True(GameObject.Find("Chain1"));
        Assert.Null(GameObject.Find("Boat1"));
        // The purchase updates the chooser without a wait: Chain6 is gone, Boat6 is shown and
        // Lock6's sprite is hidden.
        Store.Billing.TestPurchase(MgrUnlock.UnlockProduct);
        Assert.Null(GameObject.Find("Chain6"));
        Assert.True(GameObject.Find("Boat6"));
        Assert.False(GameObject.Find("Lock6").GetComponent<SpriteRenderer>().enabled);
    }

    [Fact]
    public void DemoCubesEndWhereTheirTweensSay()
    {
        World.Scene("Sequences");
        // The extra 1/60 covers the frame before a tween made in Start begins. After 2 seconds the
        // cube is at (4, 2, 0), and after 8 it is back at the origin.
        Host.Wait(2 + 1 / 60f);
        World.Near(new Vector3(4, 2, 0), GameObject.Find("Cube").transform.position);
        Host.Wait(6);
        World.Near(Vector3.zero, GameObject.Find("Cube").transform.position);

        // A second scene in the same test starts afresh through World.Scene.
        World.Scene("Basics");
        Host.Wait(1 + 1 / 60f);
        World.Near(new Vector3(-4, 2, 0), GameObject.Find("CubeA").transform.position);
        World.Near(new Vector3(0, 2, 0), GameObject.Find("CubeB").transform.position);
        Host.Wait(1);
        World.Near(new Vector3(-2, 0, 0), GameObject.Find("CubeA").transform.position);
    }
}
