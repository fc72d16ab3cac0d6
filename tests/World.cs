using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the engine for a test: a player scene, or an empty scene to place the game's components in.</summary>
static class World
{
    public static void Scene(string name)
    {
        Fresh();
        Host.Start(name);
    }

    public static void Empty()
    {
        Fresh();
        Engine.Reset();
        Scenes.Register();
        Engine.Scenes["empty"] = () => { };
        Engine.LoadNow("empty");
    }

    /// <summary>The game's static input values start at rest, as in a new process.</summary>
    static void Fresh()
    {
        Engine.Output = null;
        UserInput.horizontalFactor = UserInput.clampFactor = GetUserInput.horizontalFactor = 0;
    }

    public static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f) =>
        Assert.True((expected - actual).magnitude <= tolerance, $"expected {expected}, got {actual}");

    /// <summary>The finger guide is shown on the screen where the target is.</summary>
    public static void GuideAt(string guide, string target, float pixels = 120)
    {
        var shown = GameObject.Find(guide);
        Assert.NotNull(shown);
        Vector2 at = Camera.main.WorldToScreenPoint(shown.transform.position);
        Assert.True(at.x > 0 && at.x < UnityEngine.Screen.width && at.y > 0 && at.y < UnityEngine.Screen.height, $"{guide} off screen at {at}");
        Assert.True((at - Host.PointOf(target)).magnitude < pixels, $"{guide} at {at}, {target} at {Host.PointOf(target)}");
    }

    public static bool Printed(string text) => Engine.Lines.Exists(l => l.Contains(text));
    public static int Count(string text) => Engine.Lines.FindAll(l => l.EndsWith(text)).Count;

    /// <summary>Holds the finger right of the boat until it passes x, or the time runs out.</summary>
    public static void DriveTo(float x, float seconds = 60)
    {
        var boat = GameObject.Find("Boat").transform;
        DriveUntil(() => boat.position.x >= x, seconds);
    }

    public static void DriveUntil(System.Func<bool> done, float seconds = 60)
    {
        Host.Down(new Vector2(1900, 540));
        for (float t = 0; t < seconds && !done(); t += 0.1f) Host.Wait(0.1f);
        Host.Up();
    }

    /// <summary>Starts a level with the unlock bought and skips its intro with a tap.</summary>
    public static void Play(string scene)
    {
        Scene(scene);
        Buy();
        Host.Wait(0.5f);
        Host.Tap(new Vector2(960, 540));
        Host.Wait(3);
    }

    /// <summary>
    /// Plays a level with the boat put at x, as if driven there; the camera catches up with it
    /// before a finger steers by the boat's place on the screen.
    /// </summary>
    public static M StartAt<M>(string scene, float x) where M : Object
    {
        Play(scene);
        GameObject.Find("Boat").transform.position = new Vector3(x, -1, 0);
        Host.Wait(1);
        return Object.FindObjectOfType<M>();
    }

    /// <summary>Plays a level from x, drives the boat past the trigger at passX and waits there.</summary>
    public static M DriveFrom<M>(string scene, float x, float passX, float seconds) where M : Object
    {
        var found = StartAt<M>(scene, x);
        DriveTo(passX, 5);
        Host.Wait(seconds);
        return found;
    }

    public static void Buy() => Store.Billing.TestPurchase(MgrUnlock.UnlockProduct);
}
