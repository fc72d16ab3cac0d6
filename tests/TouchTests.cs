/*
 * Builds small scenes in an empty world and checks how fingers held, tapped or dragged through
 * Host change the game's input state. Steering places a kinematic boat, followed by the main
 * camera, and a UserInput, then returns the input. The tests then read the static horizontalFactor
 * and clampFactor. Octopus places two boxed objects beside an InputHelper and DragRecognizer, and
 * checks which objects are logged as tapped or dragged.
 */
using UnityEngine;
using Xunit;

/// <summary>Touch input: the FingerGestures recognizers, Input, and the game's input scripts.</summary>
public class TouchTests
{
    /// <summary>A boat at the origin seen by a camera 10 in front: it stands at the screen's centre.</summary>
    static UserInput Steering()
    {
        World.Empty();
        UserInput.horizontalFactor = UserInput.clampFactor = 0;
        var boat = Kit.Obj("Boat");
        boat.AddComponent<Rigidbody>().isKinematic = true;
        boat.AddComponent<BaseBoatController>().enginePos = boat.transform;
        var cam = Kit.MainCamera().gameObject.AddComponent<CameraController>();
        cam._target = boat.transform;
        var input = Kit.Obj("Manager").AddComponent<UserInput>();
        // One frame runs before the helper returns, so the scene has been through a frame before
        // any finger comes down.
        Engine.Frame();
        return input;
    }

    [Fact]
    public void FingerRightOfTheBoatSpeedsItRightInTenFrames()
    {
        Steering();
        // Screen x 1500 is right of the centred boat. The factor reads 0.9 after 8/60 seconds and
        // 1 after one more frame. After a second's hold, clampFactor is 4.
        Host.Down(new Vector2(1500, 540));
        Engine.Run(8 / 60f);
        Assert.Equal(0.9f, UserInput.horizontalFactor, 3);
        Engine.Frame();
        Assert.Equal(1f, UserInput.horizontalFactor, 3);
        Engine.Run(1);
        Assert.Equal(1f, UserInput.horizontalFactor, 3);
        Assert.Equal(4f, UserInput.clampFactor, 3);
        Host.Up();
        // On release the factor drops straight to 0.9, then falls below 0.01 within 2 seconds.
        Assert.Equal(0.9f, UserInput.horizontalFactor, 3);
        Engine.Run(2);
        Assert.InRange(UserInput.horizontalFactor, 0, 0.01f);
    }

    [Fact]
    public void FingerLeftOfTheBoatSpeedsItLeft()
    {
        Steering();
        Host.Down(new Vector2(300, 540));
        Engine.Run(0.5f);
        Assert.Equal(-1f, UserInput.horizontalFactor, 3);
    }

    [Fact]
    public void PastTheStartZoneAHeldFingerSteersByWhereTheBoatIsNow()
    {
        var input = Steering();
        // With the camera's follow off, the boat's screen position depends only on its world
        // position.
        Camera.main.GetComponent<CameraController>().enabled = false;
        var boat = input.boat;
        boat.position = new Vector3(-5, 0, 0);
        Host.Tap(new Vector2(300, 540));
        Host.Tap(new Vector2(300, 540));
        boat.position = Vector3.zero;
        Host.Tap(new Vector2(300, 540));
        Engine.Run(1);
        // The finger comes down 50 pixels right of the boat. Moving the boat to x 3 puts it right
        // of the finger, so the factor becomes -1.
        Host.Down(new Vector2(Camera.main.WorldToScreenPoint(boat.position).x + 50, 540));
        boat.position = new Vector3(3, 0, 0);
        Engine.Run(0.5f);
        Assert.Equal(-1f, UserInput.horizontalFactor, 3);
        Host.Up();
    }

    [Fact]
    public void NoSteeringWhileHorizontalInputIsOff()
    {
        var input = Steering();
        // With horizontal input off, a factor of 0.5 decays to nearly 0 within a second, even with
        // a finger held on the right.
        input.getHorizontalInput = false;
        UserInput.horizontalFactor = 0.5f;
        Host.Down(new Vector2(1500, 540));
        Engine.Run(1);
        Assert.InRange(UserInput.horizontalFactor, 0, 0.01f);
    }

    static void Octopus()
    {
        World.Empty();
        Kit.MainCamera();
        Kit.Box(Kit.Obj("Octopus"), 2, 2, 2);
        // The octopus box spans x -1 to 1, and the rock's box, centred at x 5, spans 4 to 6.
        Kit.Box(Kit.Obj("Rock", null, 5, 0), 2, 2, 2);
        var helper = Kit.Obj("Input");
        helper.AddComponent<DragRecognizer>();
        helper.AddComponent<InputHelper>();
        Engine.Frame();
    }

    [Fact]
    public void TapSelectsTheObjectUnderTheFingerOnly()
    {
        Octopus();
        Host.Tap(new Vector2(960, 540));
        Assert.True(World.Printed("Octopus pos:(0.00, 0.00, -1.00)"));
        // World x 2.5 lies in the gap between the two boxes, so this tap adds no pos line.
        Host.Tap(Camera.main.WorldToScreenPoint(new Vector3(2.5f, 0, 0)));
        Assert.Single(Engine.Lines.FindAll(l => l.Contains(" pos:")));
        Host.Tap(Host.PointOf("Rock"));
        Assert.True(World.Printed("Rock pos:"));
    }

    [Fact]
    public void LongOrMovedPressIsNoTap()
    {
        Octopus();
        // A one-second hold and a 100-pixel move each fail as taps, so no tap line (with "]"
        // before the name) appears. The moved press is logged as a drag.
        Host.Down(new Vector2(960, 540));
        Engine.Run(1);
        Host.Up();
        Host.Down(new Vector2(960, 540));
        Host.Move(new Vector2(1060, 540));
        Host.Up();
        Assert.False(World.Printed("] Octopus pos:"));
        Assert.True(World.Printed("drag:Octopus pos:"));
    }

    [Fact]
    public void GetUserInputSteersWithTheHeldMouseByDefault()
    {
        World.Empty();
        GetUserInput.horizontalFactor = 0;
        Kit.Obj("Input").AddComponent<GetUserInput>();
        // Holding the mouse on the right takes the factor to 1 within half a second. Moving to x
        // 200 brings it below 0.5 within 0.1 seconds.
        Host.Down(new Vector2(1500, 540));
        Engine.Run(0.5f);
        Assert.Equal(1f, GetUserInput.horizontalFactor, 3);
        Host.Move(new Vector2(200, 540));
        Engine.Run(0.1f);
        Assert.True(GetUserInput.horizontalFactor < 0.5f);
        Host.Up();
        // The static is cleared so the next test starts at rest.
        GetUserInput.horizontalFactor = 0;
    }
}
