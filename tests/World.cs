using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the engine for a test: a player scene, or an empty scene to place the game's components in.</summary>
static class World
{
    public static void Scene(string name)
    {
        Engine.Output = null;
        Host.Start(name);
    }

    public static void Empty()
    {
        Engine.Output = null;
        Engine.Reset();
        Scenes.Register();
        Engine.Scenes["empty"] = () => { };
        Engine.LoadNow("empty");
    }

    public static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f) =>
        Assert.True((expected - actual).magnitude <= tolerance, $"expected {expected}, got {actual}");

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

    public static void Buy() => Store.Billing.TestPurchase(MgrUnlock.UnlockProduct);
}
