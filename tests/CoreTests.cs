/*
 * Exercises the small game components that need only the engine: Floating, CameraMove,
 * Luoxuanjiang, XunmenglongStatus and the MyTools instance reached through App.MgrTool. Each test
 * starts from World.Empty() and builds objects with Kit. It then advances time with Engine.Frame
 * or Engine.Run and reads transforms, log lines from World.Printed, or flags.
 */
using UnityEngine;
using Xunit;

/// <summary>The engine core, through the game's components that rest only on it.</summary>
public class CoreTests
{
    [Fact]
    public void FloatingBobsAboutItsStartWithinItsRadius()
    {
        World.Empty();
        // The last two numbers place the duck at x 3, y 2, and the asserts below treat y 2 as the
        // centre of the bob.
        var duck = Kit.Obj("Duck", null, 3, 2).AddComponent<Floating>();
        duck.rotate = false;
        float min = float.MaxValue, max = float.MinValue;
        for (int i = 0; i < 300; i++)
        {
            Engine.Frame();
            min = Mathf.Min(min, duck.transform.position.y);
            max = Mathf.Max(max, duck.transform.position.y);
        }
        // Over 300 frames the lowest point must reach at least half a unit below 2 yet stay inside
        // the 0.8 radius, so between 1.2 and 1.5, with 1e-4 of slack for float error.
        Assert.InRange(min, 2 - 0.8f - 1e-4f, 1.5f);
        // The highest point must likewise reach 2.5 and stay under 2.8.
        Assert.InRange(max, 2.5f, 2 + 0.8f + 1e-4f);
        // The bob is vertical only, so x stays at 3 to four decimal places.
        Assert.Equal(3, duck.transform.position.x, 4);
    }

    [Fact]
    public void FloatingFollowsItsTarget()
    {
        World.Empty();
        var target = Kit.Obj("Target", null, 10, 5);
        var bird = Kit.Obj("Bird").AddComponent<Floating>();
        bird.targetTransform = target.transform;
        // After one second the bird's x must match the target's 10 and its y must lie within 0.8
        // of the target's 5. Rotation is not turned off here, so the z angle must no longer be 0.
        Engine.Run(1);
        Assert.Equal(10, bird.transform.position.x, 4);
        Assert.InRange(bird.transform.position.y, 5 - 0.8f - 1e-4f, 5 + 0.8f + 1e-4f);
        Assert.NotEqual(0, bird.transform.eulerAngles.z);
    }

    [Fact]
    public void CameraMoveFollowsItsTargetAfterTheUpdates()
    {
        World.Empty();
        var boat = Kit.Obj("Boat", null, 1, 1);
        boat.AddComponent<Luoxuanjiang>();
        var cam = Kit.MainCamera().gameObject.AddComponent<CameraMove>();
        cam.target = boat.transform;
        cam.offSet = new Vector3(0, 2, -10);
        // One frame passes with the boat at (1,1) before it moves, so the second frame checks that
        // the camera picks up a changed target position.
        Engine.Frame();
        boat.transform.position = new Vector3(7, 1, 0);
        Engine.Frame();
        // The boat's (7,1,0) plus the offset (0,2,-10) gives (7,3,-10), reached in a single frame
        // with no lag left.
        Assert.Equal(new Vector3(7, 3, -10), cam.transform.position);
    }

    [Fact]
    public void LuoxuanjiangSpinsFourHundredDegreesASecondEitherWay()
    {
        World.Empty();
        var forward = Kit.Obj("Propeller").AddComponent<Luoxuanjiang>();
        var backward = Kit.Obj("Propeller2").AddComponent<Luoxuanjiang>();
        backward.rotateSpeedRate = -1;
        Engine.Run(0.5f);
        // 400 degrees a second over 0.5 s is 200 degrees: forward shows as 360 - 200 = 160 and
        // backward as +200, with one decimal of slack.
        Assert.Equal(160, forward.transform.eulerAngles.z, 1);
        Assert.Equal(200, backward.transform.eulerAngles.z, 1);
    }

    [Fact]
    public void XunmenglongShakesItsParentEachPhysicsStepOnceStarted()
    {
        World.Empty();
        var ring = Kit.Obj("Ring", null, 0, 0);
        var dino = Kit.Obj("Dino", ring.transform, 0, 1);
        dino.AddComponent<Animator>();
        var status = dino.AddComponent<XunmenglongStatus>();
        // Before StartAction, half a second of physics leaves the parent ring at y 0.
        Engine.Run(0.5f);
        Assert.Equal(0, ring.transform.position.y);
        status.StartAction();
        Engine.Run(0.2f);
        // Ten physics steps, each adding cos(radian) * 0.02 with radian under 1.3: up by 0.05 to 0.2.
        Assert.InRange(ring.transform.position.y, 0.05f, 0.2f);
        // The dino's local position stays (0,1,0), so the shake moves the parent and not the dino.
        Assert.Equal(new Vector3(0, 1, 0), dino.transform.localPosition);
        // Ten more seconds are enough for the Zhayan trigger to be logged.
        Engine.Run(10f);
        Assert.True(World.Printed("Dino: trigger Zhayan"));
    }

    [Fact]
    public void MyToolsKeepsOneInstanceAndItsWaitsAcrossASceneLoad()
    {
        World.Empty();
        // The instance is read before the scene load so that Assert.Same can compare it with the
        // one after.
        var tools = App.MgrTool;
        bool ran = false;
        // The callback is due 0.5 s later, after the load.
        tools.YieldMethod(0.5f, () => ran = true);
        UnityEngine.SceneManagement.SceneManager.LoadScene("empty");
        Engine.Frame();
        Assert.Same(tools, App.MgrTool);
        // Assert.True on a UnityEngine.Object uses its bool conversion, which is false once the
        // object is destroyed, so this checks that the instance outlived the load.
        Assert.True(tools);
        Engine.Run(0.5f);
        Assert.True(ran);
    }
}
