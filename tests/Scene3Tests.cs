/*
 * Covers level 3: the treasure box, the storm with its big wave and rain, the boat's device that
 * changes its settings for a while, and the shark boss that goes after fish. The full run drives
 * to each event and then taps across the screen until the level hands over to the title scene. The
 * other tests start nearby and compare sounds, counts and fields before and after. These include
 * the shark's HP and collider, and the boat's float area, speed and camera clamp.
 */
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

/// <summary>Level 3: the storm, the treasure box, the boat's two devices and the shark boss.</summary>
public class Scene3Tests
{
    readonly ITestOutputHelper output;
    public Scene3Tests(ITestOutputHelper output) { this.output = output; }

    [Fact]
    public void PlaysFromTheIntroToTheEndMovie()
    {
        World.Play("Scene3");
        try
        {
            World.DriveTo(33);
            Host.Wait(0.6f);
            // Once the guide is shown on the box, one tap opens it and gives seven coin sounds
            // within 2 s.
            World.GuideAt("BoxFingerGuide", "Treasurebox");
            Host.Tap(Host.PointOf("Treasurebox"));
            Host.Wait(2);
            Assert.True(World.Printed("♪ open_wood_box"));
            Assert.Equal(7, World.Count("♪ coin"));
            World.DriveTo(301);
            Assert.True(World.Printed("♪ scifi_power_up"));
            Assert.True(World.Printed("♪ rain (loop)"));
            Assert.True(World.Printed("♪ big_wave"));
            Host.Wait(8);
            // Up to 40 taps at y 700, 1.6 s apart, cycling x through 1100, 1250, 1400, 1550 and
            // 1700, and stopping once the scene is no longer Scene3.
            for (int i = 0; i < 40 && Engine.SceneName == "Scene3"; i++)
            {
                Host.Tap(new Vector2(1100 + (i % 5) * 150, 700));
                Host.Wait(1.6f);
            }
            Assert.True(World.Printed("Sanjiaolong: trigger Ganxie"));
            Assert.Equal("title", Engine.SceneName);
        }
        finally { Engine.Lines.ForEach(output.WriteLine); }
    }

    [Fact]
    public void StormStartsWithABigWaveAndASecondStormTriggerChangesNothing()
    {
        var boat = World.StartAt<Scene3Boat>("Scene3", 196).transform;
        // The storm's first trigger gives one big_wave, and by x 226 there is one rain_start and
        // the water tester is creating water.
        World.DriveTo(205, 5);
        Assert.Equal(1, World.Count("♪ big_wave"));
        World.DriveTo(226, 5);
        Assert.Equal(1, World.Count("♪ rain_start"));
        Assert.Equal(1, World.Count("♪ big_wave"));
        Assert.True(Object.FindObjectOfType<WaterTester>().createWater);
        // Moved back to x 276 and driven through 282 again, the boat passes a second storm trigger
        // that adds no rain_start or big_wave, and the emission amount reads 100.
        boat.position = new Vector3(276, -1, 0);
        Host.Wait(1);
        World.DriveTo(282, 5);
        Host.Wait(0.2f);
        Assert.Equal(1, World.Count("♪ rain_start"));
        Assert.Equal(1, World.Count("♪ big_wave"));
        Assert.Equal(100, boat.GetComponent<Scene3Boat>().particleEmissionAmount);
    }

    [Fact]
    public void SharkComesOnlyForAFishLessThanThreeUnitsAboveIt()
    {
        World.DriveFrom<Scene3Boat>("Scene3", 296, 301, 8);
        var shark = Object.FindObjectOfType<Scene3Manager>().shayus[0];
        var prefab = Object.FindObjectOfType<Scene3Manager>().fishPrefab;
        // A fish 4 units above is out of reach, so after 3 s the shark is still at its y of -2.3.
        var high = Object.Instantiate(prefab, shark.transform.position + new Vector3(0, 4, 0), Quaternion.identity);
        high.GetComponent<Scene3Fish>().MakeFloating();
        Host.Wait(3);
        Assert.Equal(-2.3f, shark.transform.position.y, 2);
        // A fish 1 unit above is eaten, logged as Chi, and hidden, while the higher one stays.
        var near = Object.Instantiate(prefab, shark.transform.position + new Vector3(0, 1, 0), Quaternion.identity);
        near.GetComponent<Scene3Fish>().MakeFloating();
        Host.Wait(6);
        Assert.True(World.Printed("ShayuBody0: trigger Chi"));
        Assert.False(near.activeSelf);
        Assert.True(high.activeSelf);
    }

    [Fact]
    public void SharkThatEatsBetweenTwoLungesPausesBeforeItPatrolsAgain()
    {
        World.DriveFrom<Scene3Boat>("Scene3", 296, 301, 8);
        var shark = Object.FindObjectOfType<Scene3Manager>().shayus[0];
        var prefab = Object.FindObjectOfType<Scene3Manager>().fishPrefab;
        // Sent for two fish in turn, the shark patrols again when the first lunge ends and eats a
        // fish it meets there, before the second lunge would end.
        shark.MoveToFish(shark.transform.position + Vector3.left * 1.5f);
        Host.Wait(0.2f);
        shark.MoveToFish(shark.transform.position + Vector3.left * 3);
        Host.Wait(0.3f);
        Object.Instantiate(prefab, shark.transform.position, Quaternion.identity);
        Host.Wait(1.1f);
        // Right after the meal HP reads 2 and the collider is off; a second later the collider is
        // on again, which marks the pause before the patrol.
        Assert.Equal(2, shark.HP);
        Assert.False(shark.GetComponent<BoxCollider>().enabled);
        Host.Wait(1);
        Assert.True(shark.GetComponent<BoxCollider>().enabled);
    }

    [Fact]
    public void DeviceSettingsComeBackWhenItSwitchesOff()
    {
        var boat = World.StartAt<Scene3Boat>("Scene3", 66).transform.GetComponent<Scene3Boat>();
        // Within 2 s of the device the float area y is 10.55, the camera clamp y is 0.67, speed is
        // 10 and the acceleration direction is reversed.
        World.DriveTo(68, 5);
        Host.Wait(2);
        var follow = Camera.main.GetComponent<CameraController>();
        Assert.Equal(10.55f, boat.GetComponent<FloatingNewObject>().floatingArea.y);
        Assert.Equal(0.67f, follow.clampPosY);
        Assert.Equal(10, boat.moveSpeed);
        Assert.Equal(-1, boat.accelerationDirection);
        // Nine seconds later all of it is back: float area 4.97, clamp 0, speed 8, explore force
        // 3, direction 1 and sphere radius 2.11.
        Host.Wait(9);
        Assert.Equal(4.97f, boat.GetComponent<FloatingNewObject>().floatingArea.y);
        Assert.Equal(0, follow.clampPosY);
        Assert.Equal(8, boat.moveSpeed);
        Assert.Equal(3, boat.exploreForce);
        Assert.Equal(1, boat.accelerationDirection);
        Assert.Equal(2.11f, boat.GetComponent<SphereCollider>().radius);
    }
}
