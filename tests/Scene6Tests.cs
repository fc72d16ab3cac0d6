/*
 * Drives level 6 through the World and Host helpers and checks the engine's printed lines (sound
 * cues, triggers, analytics), the scene name and object positions. Hook and Pull are the shared
 * gestures: Hook taps the research ship until the third hook cue appears, and Pull drags a finger
 * leftwards. The full-play test needs its steps in order: octopus, the snow and ice stretch, hook,
 * then pull. AtTheShip starts the level at x 291, drives past 296 and waits 9 seconds.
 */
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

/// <summary>Level 6: the octopus, snow and ice, night, and hooking the research ship.</summary>
public class Scene6Tests
{
    readonly ITestOutputHelper output;
    public Scene6Tests(ITestOutputHelper output) { this.output = output; }

    /// <summary>Drags left across the screen.</summary>
    static void Pull()
    {
        // The finger comes down at x 1800 and moves in 30 steps of 50 pixels to x 300, keeping y
        // at 500.
        Host.Down(new Vector2(1800, 500));
        for (int x = 1750; x >= 300; x -= 50) Host.Move(new Vector2(x, 500));
        Host.Up();
    }

    static void Hook()
    {
        // The first tap never hooks, so the tap is repeated up to five times, 3.5 seconds apart.
        // Printed searches every line so far, so an earlier third-hook cue also ends the loop.
        for (int i = 0; i < 5 && !World.Printed("♪ tip_out_hook_3"); i++)
        {
            Host.Tap(Host.PointOf("考察船3"));
            Host.Wait(3.5f);
        }
    }

    [Fact]
    public void PlaysFromTheIntroToTheEndMovie()
    {
        World.Play("Scene6");
        // The finally writes every engine line to the test output, even when an assertion fails.
        try
        {
            World.DriveTo(61);
            Host.Wait(3);
            World.GuideAt("FingerGuideClickZhangyu", "Zhangyu");
            // Three taps, 0.6 seconds apart, are what the octopus needs before Hit3 is printed.
            for (int i = 0; i < 3; i++) { Host.Tap(Host.PointOf("Zhangyu")); Host.Wait(0.6f); }
            Assert.True(World.Printed("Zhangyu: trigger Hit3"));
            World.DriveTo(296);
            Assert.True(World.Printed("♪ snow drop"));
            Assert.True(World.Printed("♪ crash_ice"));
            Host.Wait(9);
            Hook();
            Host.Wait(2.5f);
            // Up to three pulls, each followed by a second's wait, stopping as soon as Ganxie
            // appears; the next line checks that it did.
            for (int i = 0; i < 3 && !World.Printed("Zhongtoulong: trigger Ganxie"); i++) { Pull(); Host.Wait(1); }
            Assert.True(World.Printed("Zhongtoulong: trigger Ganxie"));
            Host.Wait(1);
            // One second after Ganxie, the ship's y must lie between -2 and 0.
            Assert.InRange(GameObject.Find("kaochachuan").transform.position.y, -2, 0);
            Host.Wait(7);
            Assert.True(World.Printed("analytics: End_Exp6"));
            Assert.Equal("title", Engine.SceneName);
        }
        finally { Engine.Lines.ForEach(output.WriteLine); }
    }

    static Scene6Manager AtTheShip() => World.DriveFrom<Scene6Manager>("Scene6", 291, 296, 9);

    [Fact]
    public void OctopusIgnoresAFourthTapAfterItEscaped()
    {
        // Starts at x 56, drives past the octopus trigger at 61 and waits 3 seconds.
        var m = World.DriveFrom<Scene6Manager>("Scene6", 56, 61, 3);
        for (int i = 0; i < 4; i++) { Host.Tap(Host.PointOf("Zhangyu")); Host.Wait(0.6f); }
        // Four taps give exactly three hit cues, so the tap after the escape makes no sound.
        Assert.Equal(3, Engine.Lines.FindAll(l => l.Contains("♪ hit_octopus_")).Count);
        // Count matches on line endings, so only lines ending in the escape cue are counted.
        Assert.Equal(1, World.Count("♪ escape"));
        Assert.True(m.playerTransform.GetComponent<Scene6Boat>().canMove);
    }

    [Fact]
    public void FirstHookAlwaysMisses()
    {
        var m = AtTheShip();
        var hook = m.playerTransform.GetComponent<Scene6Boat>().hook;
        Host.Tap(Host.PointOf("考察船3"));
        Host.Wait(0.5f);
        Assert.True(World.Printed("♪ tip_out_hook_1"));
        Host.Tap(Host.PointOf("考察船3"));
        Host.Wait(3);
        // After the second tap and 3 seconds, the hook is still a child of the player, so nothing
        // was hooked.
        Assert.Same(m.playerTransform, hook.parent);
        Assert.Single(Engine.Lines.FindAll(l => l.Contains("♪ tip_out_hook_")));
    }

    [Fact]
    public void DraggingRightDoesNotMoveTheShip()
    {
        var m = AtTheShip();
        Hook();
        Host.Wait(2.5f);
        // The drag runs rightwards from x 300 to 1250 in 19 steps and must leave the ship's local
        // x unchanged; a leftward Pull then moves it by more than 3.
        float x = m.kaochachuan.localPosition.x;
        Host.Down(new Vector2(300, 500));
        for (int i = 1; i < 20; i++) Host.Move(new Vector2(300 + i * 50, 500));
        Host.Up();
        Assert.Equal(x, m.kaochachuan.localPosition.x);
        Pull();
        Assert.True(m.kaochachuan.localPosition.x < x - 3);
    }
}
