/*
 * Covers level 4: the ichthyosaur that must be tapped free before steering returns, the night
 * fade, and the boss where two dinosaurs are hooked and reeled in. Reel drags left from x 1900 in
 * 6-pixel steps, so the default 140 steps cover 840 pixels and end at x 1060. SecondFloat gives
 * the screen point of the second dinosaur's parent. AtTheFloats starts at 292 and drives to 296
 * for the boss tests.
 */
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

/// <summary>Level 4: the ichthyosaur, night, waves and reeling in the two dinosaurs.</summary>
public class Scene4Tests
{
    readonly ITestOutputHelper output;
    public Scene4Tests(ITestOutputHelper output) { this.output = output; }

    /// <summary>Drags left on the right half of the screen, step by step.</summary>
    static void Reel(int steps = 140)
    {
        Host.Down(new Vector2(1900, 500));
        for (int i = 1; i <= steps; i++) Host.Move(new Vector2(1900 - i * 6, 500));
        Host.Up();
    }

    static Vector2 SecondFloat() =>
        Camera.main.WorldToScreenPoint(Object.FindObjectOfType<Scene4Manager>().m_xunmenglong2Th.transform.parent.position);

    [Fact]
    public void PlaysFromTheIntroToTheEndMovie()
    {
        World.Play("Scene4");
        try
        {
            World.DriveUntil(() => World.Printed("♪ fish_yell_1"), 15);
            Assert.True(World.Printed("♪ fish_yell_1"));
            // While the ichthyosaur holds on, steering is off, and tapping it brings steering
            // back.
            Assert.False(Object.FindObjectOfType<UserInput>().getHorizontalInput);
            Host.Wait(2.5f);
            World.GuideAt("YulongFingerGuide", "Yulong");
            Host.Tap(Host.PointOf("Yulong"));
            Host.Wait(1.5f);
            Assert.True(World.Printed("Yulong: trigger Fangxia"));
            Assert.True(Object.FindObjectOfType<UserInput>().getHorizontalInput);
            World.DriveTo(296);
            Assert.True(World.Printed("♪ big_wave"));
            Host.Wait(8);
            Host.Tap(Host.PointOf("Boss"));
            Host.Wait(2);
            // For the first float the test taps the boss, waits and reels in; into_boat is logged,
            // and then the second float is tapped and reeled.
            Reel();
            Host.Wait(3);
            Assert.True(World.Printed("♪ into_boat"));
            Host.Tap(SecondFloat());
            Host.Wait(2);
            Reel();
            Host.Wait(9);
            Assert.True(World.Printed("analytics: End_Exp4"));
            Assert.Equal("title", Engine.SceneName);
        }
        finally { Engine.Lines.ForEach(output.WriteLine); }
    }

    static Scene4Manager AtTheFloats() => World.DriveFrom<Scene4Manager>("Scene4", 292, 296, 8);

    [Fact]
    public void SecondFloatIgnoresTapsUntilTheFirstRescueIsOver()
    {
        var m = AtTheFloats();
        Host.Tap(Host.PointOf("Boss"));
        Host.Wait(2);
        // Tapped while the first rescue is still going, the second float plays no second hook
        // sound, and the first dinosaur stays under Boss.
        Host.Tap(SecondFloat());
        Host.Wait(1);
        Assert.Equal(1, World.Count("♪ tip_out_hook_3"));
        Assert.Same(m.m_xunmenglong.transform.parent, GameObject.Find("Boss").transform);
    }

    [Fact]
    public void LiftingTheFingerLetsTheWheelRunBackToZero()
    {
        var m = AtTheFloats();
        Host.Tap(Host.PointOf("Boss"));
        Host.Wait(2);
        // 50 steps, or 300 pixels, give a wheel value of 3 to 8.5. With the finger up it runs back
        // 0.5 to 0.7 a second and reaches 0 within 10 more seconds.
        Reel(50);
        float reeled = m.wheelNumber;
        Assert.InRange(reeled, 3, 8.5f);
        Host.Wait(1);
        Assert.InRange(m.wheelNumber, reeled - 0.7f, reeled - 0.5f);
        Host.Wait(10);
        Assert.InRange(m.wheelNumber, -0.01f, 0.01f);
    }

    [Fact]
    public void NightTriggerTwiceRunsOneFade()
    {
        var m = World.DriveFrom<Scene4Manager>("Scene4", 146, 152, 1.5f);
        // After the first pass BG2 is fully opaque. Set to 0.5 and driven through the night
        // trigger again, it stays at 0.5, so no second fade runs.
        Assert.Equal(1, m.BG2.color.a, 3);
        m.BG2.color = new Color(1, 1, 1, 0.5f);
        m.playerTransform.position = new Vector3(146, -1, 0);
        World.DriveTo(152, 5);
        Host.Wait(1.5f);
        Assert.Equal(0.5f, m.BG2.color.a, 3);
    }
}
