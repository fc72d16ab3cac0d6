/*
 * Drives the game's own managers reached through App. It covers MgrAudio's play, multi-play and
 * destroy calls, JianlongStatus's timed calls, and MgrUnlock's purchase gate working with
 * MgrSelect. Audio is observed in two ways: by counting AudioSource children of MgrAudio that
 * carry a given name, and by counting log lines such as "♪ name stops" through World.Count. Each
 * test starts from World.Empty() and advances time with Engine.Run or Engine.Frame.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The game's own framework: App, MgrAudio, MgrLevel, MgrUnlock, MgrScene.</summary>
public class FrameworkTests
{
    /// <summary>
    /// Counts the active AudioSources in MgrAudio's hierarchy whose GameObject has this name, which
    /// shows how many sources the calls left behind.
    /// </summary>
    static int Sources(string name) =>
        App.MgrAudio.GetComponentsInChildren<AudioSource>().Count(s => s.name == name);

    [Fact]
    public void BoatIdleLoopKeepsOneSourceWhileMultPlayAddsOneEachCall()
    {
        World.Empty();
        // Steering input is zero, so the boat only idles for the second it runs.
        UserInput.horizontalFactor = 0;
        var go = Kit.Obj("Boat");
        go.AddComponent<Rigidbody>().isKinematic = true;
        var boat = go.AddComponent<Scene1Boat>();
        boat.enginePos = go.transform;
        Engine.Run(1);
        // The looped idle sound is started once and then kept: a second of frames leaves one
        // source and one log line.
        Assert.Equal(1, Sources("player_boat_idle"));
        Assert.Equal(1, World.Count("♪ player_boat_idle (loop)"));
        // Each MultPlay adds its own source, so two calls give two coin sources at the same time,
        // and 1.5 s later neither is still playing.
        App.MgrAudio.MultPlay("coin");
        App.MgrAudio.MultPlay("coin");
        Assert.Equal(2, Sources("coin"));
        Assert.True(App.MgrAudio.IsPlaying("coin"));
        Engine.Run(1.5f);
        Assert.False(App.MgrAudio.IsPlaying("coin"));
    }

    [Fact]
    public void DestroyAudioStopsEverySourceOfTheName()
    {
        World.Empty();
        App.MgrAudio.Play("background", true);
        App.MgrAudio.MultPlay("baby_dino3");
        App.MgrAudio.MultPlay("baby_dino3");
        // With no fade argument, both baby_dino3 sources stop at once, with one log line each,
        // while background keeps playing.
        App.MgrAudio.DestroyAudio("baby_dino3");
        Assert.Equal(2, World.Count("♪ baby_dino3 stops"));
        Assert.False(App.MgrAudio.IsPlaying("baby_dino3"));
        Assert.True(App.MgrAudio.IsPlaying("background"));
        // With a 0.5 s fade, IsPlaying already reports false. The stop line only comes between 0.4
        // and 0.6 s, and the source is gone one frame after that.
        App.MgrAudio.DestroyAudio("background", 0.5f, false);
        Assert.False(App.MgrAudio.IsPlaying("background"));
        Engine.Run(0.4f);
        Assert.Equal(0, World.Count("♪ background stops"));
        Engine.Run(0.2f);
        Assert.Equal(1, World.Count("♪ background stops"));
        Engine.Frame();
        Assert.Equal(0, Sources("background"));
    }

    [Fact]
    public void JianlongCallsAtItsTimesUntilItsCallsAreStopped()
    {
        World.Empty();
        var dino = Kit.Obj("Jianlong");
        dino.AddComponent<Animator>();
        var status = dino.AddComponent<JianlongStatus>();
        Engine.Frame();
        status.PlayHujiuSounds();
        // The first call falls between 0.55 and 0.65 s after PlayHujiuSounds, and a second call
        // comes within the next two seconds.
        Engine.Run(0.55f);
        Assert.Equal(0, World.Count("♪ baby_dino6"));
        Engine.Run(0.1f);
        Assert.Equal(1, World.Count("♪ baby_dino6"));
        Engine.Run(2);
        Assert.Equal(2, World.Count("♪ baby_dino6"));

        // Calling again and then stopping a second later leaves exactly one more call in total,
        // with none in the three seconds after StopHujiuSounds.
        status.PlayHujiuSounds();
        Engine.Run(1);
        status.StopHujiuSounds();
        Engine.Run(3);
        Assert.Equal(3, World.Count("♪ baby_dino6"));
    }

    [Fact]
    public void UnlockWaitsForThePurchaseThenShowsTheBoatsAndHidesTheChains()
    {
        World.Empty();
        var lockSprite = Kit.Sprite("Lock");
        var boat = Kit.Obj("Boat1");
        boat.SetActive(false);
        var chain = Kit.Obj("Chain");
        var select = Kit.Obj("MgrSelect").AddComponent<MgrSelect>();
        select.sprites = new[] { lockSprite };
        select.spritesNeedToHide = new SpriteRenderer[0];
        select.boatNeedToShow = new[] { boat };
        select.chains = new[] { chain };
        bool ran = false;
        // Before the purchase, CheckUnlock returns false and holds the callback, and a second
        // later nothing in the scene has changed.
        Assert.False(App.MgrUnlock.CheckUnlock(() => ran = true));
        Engine.Run(1);
        Assert.True(lockSprite.enabled && chain.activeSelf && !boat.activeSelf && !ran);

        // The test purchase of MgrUnlock.UnlockProduct runs the held callback and applies the
        // MgrSelect changes within the same call.
        Store.Billing.TestPurchase(MgrUnlock.UnlockProduct);
        Assert.True(ran);
        Assert.False(lockSprite.enabled);
        Assert.True(boat.activeSelf);
        Assert.False(chain.activeSelf);
        // Once bought, CheckUnlock returns true even with a null callback.
        Assert.True(App.MgrUnlock.CheckUnlock(null));
    }
}
