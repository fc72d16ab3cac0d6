/*
 * Places the game's tween-driven scripts in an empty world, advances engine time and checks the
 * transforms, colours, flags and statics their tweens set. RunTweens adds one frame, because a
 * tween made in Start begins on the next frame. After that, plain Engine.Run calls count tween
 * time exactly. Boat makes a kinematic boat whose engine position is its own transform.
 */
using DG.Tweening;
using UnityEngine;
using Xunit;

/// <summary>The tween rules, through the game's scripts that rest on them.</summary>
public class TweenTests
{
    // A tween made in Start advances from the next frame: after Run(s + 1/60) it has run s seconds.
    static void RunTweens(float seconds) => Engine.Run(seconds + 1 / 60f);

    [Fact]
    public void TowerBladesTurnAQuarterEachLoopAndKeepTurning()
    {
        World.Empty();
        var tower = Kit.Obj("Tower").AddComponent<TowerController>();
        var blade = Kit.Obj("Blade", tower.transform);
        var fast = Kit.Obj("Fast", tower.transform);
        tower.fengche = new[] { blade.transform };
        tower.fengche_fast = fast.transform;
        // The blade turns 45 degrees per second and the fast blade 90. After 5 seconds the blade
        // is at 225, and the fast blade at 450, which reads back as 90.
        RunTweens(1);
        Assert.Equal(45, blade.transform.eulerAngles.z, 1);
        Assert.Equal(90, fast.transform.eulerAngles.z, 1);
        Engine.Run(4);
        Assert.Equal(225, blade.transform.eulerAngles.z, 1);
        Assert.Equal(90, fast.transform.eulerAngles.z, 1);
    }

    [Fact]
    public void SequenceJoinsInsertsOverItsWholeDurationAndYoyos()
    {
        World.Empty();
        var cube = Kit.Obj("Cube");
        Kit.Obj("Demo").AddComponent<Sequences>().target = cube.transform;
        RunTweens(1);
        // The inserted X move has the default OutQuad ease: three quarters of the way at half time.
        Assert.Equal(3, cube.transform.position.x, 2);
        // At 1 second the cube is at height 2, turned to 135 degrees, with its y scale still 1. At
        // 2 seconds it is at (4, 2, 0) with y scale 0.2. At 4 seconds it is back at the origin
        // with scale 1, and it is still there at 10 seconds.
        Assert.Equal(2, cube.transform.position.y, 2);
        Assert.Equal(135, cube.transform.eulerAngles.y, 1);
        Assert.Equal(1, cube.transform.localScale.y, 2);
        Engine.Run(1);
        World.Near(new Vector3(4, 2, 0), cube.transform.position);
        Assert.Equal(0.2f, cube.transform.localScale.y, 2);
        Engine.Run(2);
        World.Near(Vector3.zero, cube.transform.position);
        Assert.Equal(1, cube.transform.localScale.y, 2);
        Engine.Run(6);
        World.Near(Vector3.zero, cube.transform.position);
    }

    [Fact]
    public void FogDriftsToAndFroForever()
    {
        World.Empty();
        var fog = Kit.Sprite("Fog", null, 1, 0).gameObject.AddComponent<Scene5Fog>();
        fog.alwaysMove = true;
        Engine.Frame();
        // The drift distance is drawn between 2.5 and 5. One timeSpend takes the fog from x 1 to 1
        // + distance, the next brings it back, and two more end again at x 1.
        Assert.InRange(fog.distanceXDuration, 2.5f, 5f);
        RunTweens(fog.timeSpend - 1 / 60f);
        Assert.Equal(1 + fog.distanceXDuration, fog.transform.position.x, 1);
        Engine.Run(fog.timeSpend);
        Assert.Equal(1, fog.transform.position.x, 1);
        Engine.Run(fog.timeSpend * 2);
        Assert.Equal(1, fog.transform.position.x, 1);
    }

    [Fact]
    public void FogDispersesOnceItsDriftIsKilledThenFadesAndIsDestroyed()
    {
        World.Empty();
        var parent = Kit.Obj("bossFog", null, 10, 0);
        var fog = Kit.Sprite("Fog", parent.transform, 1, 0).gameObject.AddComponent<Scene5Fog>();
        var box = fog.gameObject.AddComponent<BoxCollider2D>();
        Engine.Frame();
        fog.StartMove();
        Engine.Run(1);
        float x = fog.transform.position.x;
        // The call at once unparents the fog and disables its collider. The fog then moves 5 right
        // over 2 seconds and stays there. Its alpha reaches 0 by 3 seconds, and the object is
        // destroyed by 3.5.
        fog.MakeDispear();
        Assert.Null(fog.transform.parent);
        Assert.False(box.enabled);
        RunTweens(2);
        Assert.Equal(x + 5, fog.transform.position.x, 2);
        Engine.Run(1);
        Assert.Equal(x + 5, fog.transform.position.x, 2);
        Assert.Equal(0, fog.GetComponent<SpriteRenderer>().color.a, 2);
        Engine.Run(0.5f);
        Assert.False(fog);
    }

    static BaseBoatController Boat()
    {
        var go = Kit.Obj("Boat");
        go.AddComponent<Rigidbody>().isKinematic = true;
        var boat = go.AddComponent<BaseBoatController>();
        boat.enginePos = go.transform;
        return boat;
    }

    [Fact]
    public void BoatLevelsOutAndHandsBackItsTiltAfterHalfASecond()
    {
        World.Empty();
        var boat = Boat();
        // The boat starts tilted 20 degrees with auto-fix off and clampFactor 3. At 0.25 seconds
        // it is part-way level and auto-fix is still off. By 0.55 seconds it is level, auto-fix is
        // on and clampFactor is 0.
        boat.autoFixBoatRotate = false;
        boat.transform.rotation = Quaternion.Euler(0, 0, 20);
        UserInput.clampFactor = 3;
        Engine.Frame();
        boat.MakeBoatHorizontal();
        Engine.Run(0.25f);
        Assert.False(boat.autoFixBoatRotate);
        Assert.InRange(boat.transform.eulerAngles.z, 5, 15);
        Engine.Run(0.3f);
        Assert.True(boat.autoFixBoatRotate);
        Assert.Equal(0, UserInput.clampFactor);
        Assert.Equal(0, boat.transform.eulerAngles.z, 2);
    }

    [Fact]
    public void TweenOfADestroyedTargetNeverCompletes()
    {
        World.Empty();
        var boat = Boat();
        UserInput.clampFactor = 3;
        Engine.Frame();
        boat.MakeBoatHorizontal();
        Engine.Run(0.2f);
        // The boat is destroyed at 0.2 seconds, before its levelling ends. A second later
        // clampFactor is still 3, so the completion step never ran.
        Object.Destroy(boat.gameObject);
        Engine.Run(1);
        Assert.Equal(3, UserInput.clampFactor);
        // The static is cleared so the next test starts at rest.
        UserInput.clampFactor = 0;
    }
}
