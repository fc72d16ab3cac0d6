/*
 * Covers level 5: the sucker fish that slow the boat until tapped off, the storm and rail on the
 * way, and the fog boss cleared with the boat's fan. Screen turns a world point into a screen
 * point, so both fan holds aim at the same spot, (316.5, 4.2). The fan test counts the children of
 * bossFog. The sucker fish test compares the boat's speed and acceleration with their values from
 * before the fish attach.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

/// <summary>Level 5: sucker fish, storm, the rail and blowing the fog away.</summary>
public class Scene5Tests
{
    readonly ITestOutputHelper output;
    public Scene5Tests(ITestOutputHelper output) { this.output = output; }

    static Vector2 Screen(float x, float y) => Camera.main.WorldToScreenPoint(new Vector3(x, y, 0));

    [Fact]
    public void PlaysFromTheIntroToTheEndMovie()
    {
        World.Play("Scene5");
        try
        {
                World.DriveUntil(() => World.Printed("Xipanyu0: trigger Xi"), 20);
            Assert.True(World.Printed("Xipanyu1: trigger Xi"));
            Host.Wait(3.5f);
            // The tap drops Xipanyu0 at once, logged within the same call.
            Host.Tap(Host.PointOf("Xipanyu0"));
            Assert.True(World.Printed("Xipanyu0: trigger Diaoluo"));
            World.DriveTo(296);
            Assert.True(World.Printed("♪ rain_stop"));
            Assert.True(World.Printed("♪ waterfall_in"));
            Host.Wait(8);
            // The fogs drift at random; the guide stands on the one nearest to it.
            Vector2 guide = Host.PointOf("FingerGuideClick");
            World.GuideAt("FingerGuideClick", Enumerable.Range(0, 14).Select(i => "BossFog" + i).OrderBy(f => (Host.PointOf(f) - guide).magnitude).First());
            // Holding one spot for 4 s starts the fan loop.
            Host.Down(Screen(316.5f, 4.2f));
            Host.Wait(4);
            Host.Up();
            Assert.True(World.Printed("♪ fan (loop)"));
            Host.Wait(8);
            Assert.True(World.Printed("Jialong: trigger Ganxie"));
            Host.Wait(6);
            Assert.True(World.Printed("analytics: End_Exp5"));
            Assert.Equal("title", Engine.SceneName);
        }
        finally { Engine.Lines.ForEach(output.WriteLine); }
    }

    [Fact]
    public void FanBlowsOneFogPerIntervalAndStopsWhenTheFingerLifts()
    {
        var m = World.DriveFrom<Scene5Manager>("Scene5", 292, 296, 8);
        var boat = m.playerTransform.GetComponent<Scene5Boat>();
        Host.Down(Screen(316.5f, 4.2f));
        Assert.True(boat.line1.gameObject.activeSelf);
        // There are 13 fogs at the start: none is gone at 0.8 s, and one is gone by 1.1 s.
        Assert.Equal(13, m.bossFog.childCount);
        Host.Wait(0.8f);
        Assert.Equal(13, m.bossFog.childCount);
        Host.Wait(0.3f);
        Assert.Equal(12, m.bossFog.childCount);
        // Lifting logs fan_stop and hides line1, and no fog goes in the next 3 s.
        Host.Up();
        Assert.True(World.Printed("♪ fan_stop"));
        Assert.False(boat.line1.gameObject.activeSelf);
        Host.Wait(3);
        Assert.Equal(12, m.bossFog.childCount);
    }

    [Fact]
    public void TappedSuckerFishGivesBackExactlyWhatItTook()
    {
        var m = World.StartAt<Scene5Manager>("Scene5", 36);
        var boat = m.playerTransform.GetComponent<Scene5Boat>();
        // Values before the fish attach, kept as the baseline.
        float speed = boat.moveSpeed, acceleration = boat.acceleration;
        World.DriveUntil(() => World.Printed("Xipanyu0: trigger Xi") && World.Printed("Xipanyu1: trigger Xi"), 20);
        Host.Wait(1);
        // The two fish together take 1 from speed and 0.1 from acceleration.
        Assert.Equal(speed - 1, boat.moveSpeed, 3);
        Assert.Equal(acceleration - 0.1f, boat.acceleration, 3);
        Host.Wait(2.5f);
        // Tapping both off restores both values exactly and at once, and speed is still unchanged
        // 20 s later.
        Host.Tap(Host.PointOf("Xipanyu0"));
        Host.Tap(Host.PointOf("Xipanyu1"));
        Assert.Equal(speed, boat.moveSpeed, 3);
        Assert.Equal(acceleration, boat.acceleration, 3);
        Host.Wait(20);
        Assert.Equal(speed, boat.moveSpeed, 3);
    }
}
