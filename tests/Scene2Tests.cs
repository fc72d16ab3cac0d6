/*
 * Plays level 2 and checks its pieces: the flying fish landing on the boat, the water spray
 * against the fires, the rail's temporary boat settings and the fire boss. The full run moves the
 * boat with World.Play, DriveUntil and DriveTo and uses Host for touch. It uses log counts to show
 * that the boss, the fire_out sound and the title load each happen once. The two shorter tests
 * start near the place they check and read Scene2Boat fields, LPManager's particle count and the
 * fires' child count directly.
 */
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

/// <summary>Level 2: flying fish, turtles, the rail and the fire boss.</summary>
public class Scene2Tests
{
    readonly ITestOutputHelper output;
    public Scene2Tests(ITestOutputHelper output) { this.output = output; }

    [Fact]
    public void PlaysFromTheIntroToTheEndMovie()
    {
        World.Play("Scene2");
        try
        {
            var fish = GameObject.Find("Feiyu").transform;
            float onBoat = 0;
            // Keeps the fish's last y while it is still on the boat, and stops the drive as soon
            // as its parent becomes FeiyuLeave.
            World.DriveUntil(() => { bool left = fish.parent.name == "FeiyuLeave"; if (!left) onBoat = fish.position.y; return left; });
            Host.Wait(1);
            // The fish falls 1.2 times its rise of 3 to 4.5, so it lands a little below where it left.
            Assert.InRange(fish.position.y, onBoat - 1.2f, onBoat - 0.4f);
            World.DriveTo(111);
            Assert.True(World.Printed("Feiyu1_0: trigger Tiao"));
            Assert.True(World.Printed("Feiyu: OnBoat = true"));
            Assert.True(World.Printed("♪ waterfall_in"));
            Host.Wait(5.5f);
            // 5.5 s into the boss, all three fires are lit.
            Assert.Equal(3, GameObject.Find("fires").transform.childCount);
            // The boat leaves the boss trigger and comes back: the boss still ends once.
            var boat = GameObject.Find("Boat").transform;
            Vector3 bossPlace = boat.position;
            boat.position = new Vector3(110, bossPlace.y, 0);
            Host.Wait(0.1f);
            boat.position = bossPlace;
            World.GuideAt("FingerGuide", "Fire");
            // Up to three 1.5 s holds on the fire, stopping early once no object named Fire is
            // found.
            for (int i = 0; i < 3 && GameObject.Find("Fire"); i++)
            {
                Host.Down(Host.PointOf("Fire"));
                Host.Wait(1.5f);
                Host.Up();
            }
            Assert.Null(GameObject.Find("Fire"));
            Host.Wait(3);
            Assert.True(World.Printed("Fujielong: trigger Ganxie"));
            // Exactly one fire_out sound plays, though the boss trigger was entered twice.
            Assert.Equal(1, World.Count("♪ fire_out"));
            // Waits in 0.1 s steps, for at most 6 s, until the yeah sound is logged.
            for (int i = 0; i < 60 && !World.Printed("♪ yeah"); i++) Host.Wait(0.1f);
            // Two taps 2.5 s into the end movie load the title once, and the load at 4 s is left out.
            Host.Wait(2.5f);
            Host.Tap(new Vector2(960, 540));
            Host.Wait(0.1f);
            Host.Tap(new Vector2(960, 540));
            Host.Wait(3);
            Assert.Equal(1, World.Count("analytics: End_Exp2"));
            Assert.Equal(1, World.Count("scene title loaded"));
            Assert.Equal("title", Engine.SceneName);
        }
        finally { Engine.Lines.ForEach(output.WriteLine); }
    }

    [Fact]
    public void SprayGoesWhereTheFingerAimsAndStopsWhenTheFingerLifts()
    {
        World.DriveFrom<Scene2Boat>("Scene2", 108, 111, 5);
        var fires = GameObject.Find("fires").transform;
        var lp = Object.FindObjectOfType<LPManager>();
        // The lava particle count before spraying, kept as the baseline.
        int lava = lp.ParticleCount;
        var below = new Vector2(700, 100);
        // Holding at (700, 100), below the fires, adds at least 20 particles in 3 s without
        // putting out any fire.
        Host.Down(below);
        Host.Wait(3);
        Assert.InRange(lp.ParticleCount, lava + 20, 1000);
        Assert.Equal(3, fires.childCount);
        Vector2 fire = Camera.main.WorldToScreenPoint(fires.GetChild(0).position);
        // Ten moves walk the finger from that point to the first fire's screen position in even
        // tenths.
        for (int i = 1; i <= 10; i++) Host.Move(below + (fire - below) * (i / 10f));
        Host.Wait(1.5f);
        Assert.True(fires.childCount < 3);
        Host.Up();
        Assert.True(World.Printed("♪ spray_water_stop"));
        // 3.2 s after the lift, the count is back to at most 5 over the baseline.
        Host.Wait(3.2f);
        Assert.InRange(lp.ParticleCount, 0, lava + 5);
    }

    [Fact]
    public void RailSettingsApplyBetweenTheRailPositionsAndAreUndoneAfter()
    {
        var boat = World.StartAt<Scene2Boat>("Scene2", 60).transform;
        var player = boat.GetComponent<Scene2Boat>();
        Host.Wait(0.2f);
        // At x 66 the rail's mesh collider is on.
        boat.position = new Vector3(66, -1, 0);
        Host.Wait(0.2f);
        Assert.True(GameObject.Find("Guidao").GetComponent<MeshCollider>().enabled);
        // Between the rail positions the boat gets speed 7.8, no explore force, no rotation fix
        // and no WaveFX.
        boat.position = new Vector3(72, -1, 0);
        Host.Wait(0.1f);
        Assert.Equal(7.8f, player.moveSpeed);
        Assert.Equal(0, player.exploreForce);
        Assert.False(player.autoFixBoatRotate);
        Assert.Null(GameObject.Find("WaveFX"));
        // Past the rail, at x 88, speed 8 and force 3 return at once. Acceleration reads 1.5 and
        // settles to 0.6 a second later, with the rotation fix and WaveFX back.
        boat.position = new Vector3(88, -1, 0);
        Host.Wait(0.1f);
        Assert.Equal(8, player.moveSpeed);
        Assert.Equal(3, player.exploreForce);
        Assert.Equal(1.5f, player.acceleration);
        Host.Wait(1);
        Assert.Equal(0.6f, player.acceleration);
        Assert.True(player.autoFixBoatRotate);
        Assert.NotNull(GameObject.Find("WaveFX"));
    }
}
