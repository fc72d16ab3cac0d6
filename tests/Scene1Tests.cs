/*
 * Plays level 1 through the Host input helpers: taps, drags and waits aimed at screen points, with
 * progress read from logged trigger names, sounds and analytics events. One test plays the whole
 * level after buying the unlock. The others start part way with World.StartAt or World.DriveFrom
 * and check one rule each: the purchase gate on steering, steering by the side of the touch,
 * seaweed cutting, and the boss's tap window. The full run writes every Engine line to the test
 * output in finally, whether it passes or fails.
 */
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

/// <summary>Level 1 and the parts every level shares.</summary>
public class Scene1Tests
{
    readonly ITestOutputHelper output;
    public Scene1Tests(ITestOutputHelper output) { this.output = output; }

    /// <summary>
    /// Uses Camera.main, so it only works once a scene with a main camera is loaded.
    /// </summary>
    static Vector2 Screen(float x, float y) => Camera.main.WorldToScreenPoint(new Vector3(x, y, 0));

    [Fact]
    public void PlaysFromTheIntroToTheEndMovie()
    {
        World.Scene("Scene1");
        // Buying first keeps the steering gate from stopping the boat part way through the run.
        World.Buy();
        try
        {
            Host.Wait(0.5f);
            // A tap at (960, 540) leaves the intro, and the background loop is logged after it.
            Host.Tap(new Vector2(960, 540));
            Assert.True(World.Printed("♪ background (loop)"));
            Host.Wait(3);
            World.DriveTo(120);
            var bird = GameObject.Find("BoatBird0").transform;
            // At x 120 the bird is within 3 units of the boat in x, so it is riding along.
            Assert.InRange(bird.position.x - GameObject.Find("Boat").transform.position.x, -3, 3);
            World.DriveTo(198);
            Host.Wait(2);
            var boat = GameObject.Find("Boat").transform;
            Assert.InRange(boat.position.x, 195, 215);
            Assert.True(World.Printed("BoatBird0: trigger Land"));
            Assert.True(World.Printed("Hainiao0: trigger Fly"));
            // A drag at world y -1 from x 204 to 213 cuts Weed0, and Weed2 has no Cut2 child
            // afterwards.
            Host.Down(Screen(204, -1));
            Host.Move(Screen(208, -1));
            Host.Move(Screen(213, -1));
            Host.Up();
            Assert.True(World.Printed("Weed0: trigger Cut1"));
            Assert.Null(GameObject.Find("Weed2/Cut2"));
            Host.Wait(1);
            World.DriveTo(281);
            Host.Wait(5);
            // Three taps on the octopus, half a second apart, come after a 5 s wait, which puts
            // them past the boss's 4 s tap delay.
            for (int i = 0; i < 3; i++) { Host.Tap(Host.PointOf("BossZhangyu")); Host.Wait(0.5f); }
            Host.Wait(3);
            Assert.True(World.Printed("♪ hit_octopus_3"));
            Assert.True(World.Printed("Jianlong: trigger Ganxie"));
            Host.Wait(6);
            Assert.True(World.Printed("analytics: End_Exp1"));
            Assert.Equal("title", Engine.SceneName);
        }
        finally { Engine.Lines.ForEach(output.WriteLine); }
    }

    /// <summary>Skips the intro and puts the boat at x, as if driven there.</summary>
    [Fact]
    public void GateStopsTheSteeringThreeSecondsInUntilTheUnlockIsBought()
    {
        World.Scene("Scene1");
        Host.Wait(0.5f);
        Host.Tap(new Vector2(960, 540));
        var input = Object.FindObjectOfType<UserInput>();
        Host.Down(new Vector2(1900, 540));
        Host.Wait(2.9f);
        // Steering is still on just before 3 s of holding the right edge, and off just after.
        Assert.True(input.getHorizontalInput);
        Assert.Equal(1, UserInput.horizontalFactor);
        Host.Wait(0.2f);
        Assert.False(input.getHorizontalInput);
        Host.Wait(2);
        // Without steering, the factor decays to near 0 within 2 s.
        Assert.InRange(UserInput.horizontalFactor, 0, 0.01f);
        World.Buy();
        // Buying gives steering back at once, and half a second later the factor is back to 1 with
        // the finger still down.
        Assert.True(input.getHorizontalInput);
        Host.Wait(0.5f);
        Assert.Equal(1, UserInput.horizontalFactor);
        Host.Up();
    }

    [Fact]
    public void TouchLeftOfTheBoatSteersItLeft()
    {
        World.StartAt<Scene1Manager>("Scene1", 100);
        var boat = Object.FindObjectOfType<Scene1Boat>();
        Host.Wait(1);
        float speed = boat.Speed;
        // A touch at x 20, far left of the boat, steers left: the factor goes below -0.5 and the
        // boat loses more than 4 units of speed in 2 s.
        Host.Down(new Vector2(20, 540));
        Host.Wait(2);
        Host.Up();
        Assert.True(UserInput.horizontalFactor < -0.5f);
        Assert.True(boat.Speed < speed - 4);
    }

    [Fact]
    public void SeaweedCountFallsOnlyForTheSwipedWeedAndTheCutWeedLetsTheBoatPass()
    {
        var m = World.DriveFrom<Scene1Manager>("Scene1", 195, 198, 2);
        World.GuideAt("FingerGuideSlide", "Weed1");
        // A sideways swipe at world y 3, above the weeds, leaves the count at 3.
        Host.Down(Screen(213, 3));
        Host.Move(Screen(216, 3));
        Host.Up();
        Assert.Equal(3, m.maweizaoNumber);
        // Each swipe up or down through a weed takes 2 off the count: 3 to 1 here, then 1 to -1
        // below.
        Host.Down(Screen(206, -2));
        Host.Move(Screen(206, 1.5f));
        Host.Up();
        Assert.Equal(1, m.maweizaoNumber);
        Host.Wait(0.1f);
        Assert.Null(GameObject.Find("Weed0/Cut2"));
        Assert.NotNull(GameObject.Find("Weed1/Cut2"));
        // Steering is still off while Weed1 is uncut.
        Assert.False(Object.FindObjectOfType<UserInput>().getHorizontalInput);
        Host.Down(Screen(208, 1.5f));
        Host.Move(Screen(208, -2));
        Host.Up();
        Assert.Equal(-1, m.maweizaoNumber);
        Host.Wait(0.5f);
        // With both weeds cut, the boat drives past x 215.
        World.DriveTo(230, 10);
        Assert.True(m.playerTransform.position.x > 215);
    }

    [Fact]
    public void OctopusTapCountsOnlyFourSecondsIntoTheBoss()
    {
        World.DriveFrom<Scene1Manager>("Scene1", 275, 281, 2);
        // The tap on arrival is ignored and maxHitNum stays 3. The tap 3 s later, past the 4 s
        // mark, brings it to 2.
        Host.Tap(Host.PointOf("BossZhangyu"));
        Host.Wait(2);
        Assert.Equal(3, ZhangyuInstance._instance.maxHitNum);
        Host.Wait(1);
        Host.Tap(Host.PointOf("BossZhangyu"));
        Host.Wait(2);
        Assert.Equal(2, ZhangyuInstance._instance.maxHitNum);
    }
}
