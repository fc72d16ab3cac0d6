/*
 * Checks the physics-driven behaviour of the game's scripts: Trigger, the boat controller's push,
 * tilt and particle rates, Scene1Paodan, Scene3Fish and CameraController. Body builds a named
 * object with a Rigidbody and a unit box collider. Boat builds on it a gravity-free, non-kinematic
 * Scene1Boat with exploreForce 0. Pass sweeps an object along the x axis one frame per half unit,
 * so triggers see it enter and leave. UserInput.horizontalFactor is static, so the tests that
 * change it set it back to 0 at the end; otherwise it would carry into later tests.
 */
using UnityEngine;
using Xunit;

/// <summary>Physics, camera and the visible components, through the game's scripts.</summary>
public class PhysicsTests
{
    /// <summary>
    /// Bodies are kinematic by default so that tests can move them by setting their position.
    /// </summary>
    static GameObject Body(string name, float x, float y = 0, bool kinematic = true)
    {
        var go = Kit.Obj(name, null, x, y);
        var body = go.AddComponent<Rigidbody>();
        body.isKinematic = kinematic;
        Kit.Box(go, 1, 1, 1);
        return go;
    }

    static void Pass(GameObject go, float from, float to)
    {
        // From -5 to 15 in steps of 0.5 gives 41 positions, each followed by one frame. Because
        // 0.5 is exact in binary, the last step lands on 15.
        for (float x = from; x <= to; x += 0.5f)
        {
            go.transform.position = new Vector3(x, 0, 0);
            Engine.Frame();
        }
    }

    [Fact]
    public void TriggerFiresForTheBoatOnlyAndOnceUntilReset()
    {
        World.Empty();
        var always = Kit.Trigger("Always", null, 0);
        var once = Kit.Trigger("Once", null, 10, 0, true);
        int a = 0, o = 0;
        always.onTriggerEnter += () => a++;
        once.onTriggerEnter += () => o++;
        // A body not named Boat crosses both triggers and fires neither.
        Pass(Body("Rock", -5), -5, 15);
        Assert.Equal(0, a + o);
        var boat = Body("Boat", -5);
        Pass(boat, -5, 15);
        Pass(boat, -5, 15);
        // Two passes fire Always twice but Once only once, and ResetTriggerStatus arms it again.
        Assert.Equal(2, a);
        Assert.Equal(1, o);
        once.ResetTriggerStatus();
        Pass(boat, -5, 15);
        Assert.Equal(2, o);
        always.GetComponent<BoxCollider>().enabled = false;
        // With its collider off, Always misses the fourth pass, so its count stays at the 3 from
        // the first three passes.
        Pass(boat, -5, 15);
        Assert.Equal(3, a);
    }

    static BaseBoatController Boat(float acceleration)
    {
        var go = Body("Boat", 0, 0, false);
        // Without gravity, only the controller's push moves the body.
        go.GetComponent<Rigidbody>().useGravity = false;
        var boat = go.AddComponent<Scene1Boat>();
        boat.enginePos = go.transform;
        boat.acceleration = acceleration;
        boat.exploreForce = 0;
        return boat;
    }

    [Fact]
    public void BoatIsPushedOnlyBelowItsSpeedAndTiltsByTheCubeOfTheFactor()
    {
        World.Empty();
        var boat = Boat(50);
        UserInput.horizontalFactor = 1;
        UserInput.clampFactor = 2;
        Engine.Run(0.5f);
        // The step that starts just below 8 still adds its push of 1; none comes after it.
        float speed = boat.Speed;
        Assert.InRange(speed, 8, 9);
        Engine.Run(0.5f);
        // Speed is unchanged after another half second: no push comes once the cap is reached, and
        // the body's default drag of 0 takes nothing off.
        Assert.Equal(speed, boat.Speed);
        // With horizontalFactor 1, the tilt fits clampFactor cubed over 8 degrees: 2³/8 = 1, then
        // 4³/8 = 8. A direction of -1 mirrors it to 360 - 8 = 352, and clampFactor 0 gives 0.
        Assert.Equal(1, boat.transform.eulerAngles.z, 3);
        UserInput.clampFactor = 4;
        Engine.Run(0.1f);
        Assert.Equal(8, boat.transform.eulerAngles.z, 3);
        boat.accelerationDirection = -1;
        Engine.Run(0.1f);
        Assert.Equal(352, boat.transform.eulerAngles.z, 3);
        UserInput.clampFactor = 0;
        Engine.Run(0.1f);
        Assert.Equal(0, boat.transform.eulerAngles.z, 3);
        UserInput.horizontalFactor = 0;
    }

    [Fact]
    public void EmissionRateSetThroughReflectionIsWhatTheParticleSystemHolds()
    {
        World.Empty();
        var boat = Boat(0);
        boat.waveFX = Kit.Add<ParticleSystem>("Wave", boat.transform);
        boat.smokeFX = Kit.Add<ParticleSystem>("Smoke", boat.transform);
        UserInput.horizontalFactor = 0.5f;
        // At horizontalFactor 0.5 the wave rate is 20 and the smoke rate 4.5, read back through
        // emission.rateOverTime and through emissionRate.
        Engine.Run(0.1f);
        Assert.Equal(20, boat.waveFX.emission.rateOverTime.constant, 3);
        Assert.Equal(4.5f, boat.smokeFX.emissionRate, 3);
        // With canMove false, the wave rate drops to 0.
        boat.canMove = false;
        Engine.Run(0.1f);
        Assert.Equal(0, boat.waveFX.emissionRate);
        UserInput.horizontalFactor = 0;
    }

    [Fact]
    public void LevelBoatsWithoutAWakeStillSetTheirSmoke()
    {
        // Each level's boat has its wave emitter cleared and its smoke set to 99, outside the
        // expected 3 to 10. The range check therefore shows that the controller wrote a new smoke
        // rate with no wave emitter present.
        foreach (var scene in new[] { "Scene2", "Scene3", "Scene4", "Scene6" })
        {
            World.Play(scene);
            var boat = Object.FindObjectOfType<BaseBoatController>();
            boat.waveFX = null;
            boat.smokeFX.emissionRate = 99;
            World.DriveTo(1000, 0.5f);
            Assert.InRange(boat.smokeFX.emissionRate, 3, 10);
        }
    }

    [Fact]
    public void CannonballHidesWhenItFallsIntoTheBottomPlane()
    {
        World.Empty();
        Kit.Box(Kit.Obj("BottomPlane", null, 0, -5), 100, 1, 10, true);
        Kit.Box(Kit.Obj("Rock", null, 0, 0), 1, 1, 1, true);
        // The ball starts 3 above the rock at x 0. It is still active after 0.5 s and hidden
        // within the next second, once it has fallen to the bottom plane.
        var ball = Body("paodan", 0, 3, false);
        ball.GetComponent<BoxCollider>().isTrigger = true;
        ball.AddComponent<Scene1Paodan>();
        Engine.Run(0.5f);
        Assert.True(ball.activeSelf);
        Engine.Run(1);
        Assert.False(ball.activeSelf);
    }

    [Fact]
    public void FishFloatsInTheWaterPlane()
    {
        World.Empty();
        Kit.Box(Kit.Obj("WaterPlane", null, 0, -5), 100, 4, 10, true);
        var fish = Body("Fish", 0, 2, false);
        var body = fish.GetComponent<Rigidbody>();
        body.mass = 0.05f;
        body.drag = 1;
        fish.AddComponent<Scene3Fish>();
        // After 10 s and again after 15 s the fish stays between y -5 and -2, and it has drifted
        // to negative x.
        Engine.Run(10);
        Assert.InRange(fish.transform.position.y, -5, -2);
        Engine.Run(5);
        Assert.InRange(fish.transform.position.y, -5, -2);
        Assert.True(fish.transform.position.x < 0);
    }

    [Fact]
    public void CameraFollowsTheBoatButNeverLeftOfItsClamp()
    {
        World.Empty();
        var boat = Boat(0);
        // Kinematic, so the loop below sets its position exactly.
        boat.GetComponent<Rigidbody>().isKinematic = true;
        var cam = Kit.MainCamera().gameObject.AddComponent<CameraController>();
        cam._target = boat.transform;
        // The camera's x must never go below -1, even while the boat is further left.
        cam.clampPosX = -1;
        Engine.Frame();
        for (int i = 0; i < 120; i++)
        {
            // The boat's x runs from -20 to 39.5 over 120 frames.
            boat.transform.position = new Vector3(-20 + i * 0.5f, 0, 0);
            Engine.Frame();
            Assert.True(cam.transform.position.x >= -1);
        }
        // Three more seconds let the camera settle within 37 to 43, around the boat's final 39.5.
        Engine.Run(3);
        Assert.InRange(cam.transform.position.x, 37, 43);
    }
}
