/*
 * Builds level 3 on top of Level: backgrounds, clouds and rocks the manager changes, storm and
 * wave triggers, a treasure box that holds a coin prefab and its own guide, two devices built by
 * Device, three sharks, the dinosaur, a basket and a fish prefab. The manager shares the
 * WaterTester that Level made, and each device also gets it.
 */
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// Level 3: the treasure box at 40, the two devices at 70 and 140, the storm from 200 with big
    /// waves, and the shark boss from 300, where the boat stops at 310.4 and throws fish.
    /// </summary>
    static void Scene3()
    {
        var level = new Level<Scene3Manager, Scene3Boat>(3);
        var m = level.manager;
        var boat = level.boat;
        m.waterPlane = level.water;
        // Here the boat gets a Luoxuanjiang component; scenes 2, 4 and 5 give it an Animator.
        boat.luoxuanjiang = Kit.Add<Luoxuanjiang>("Luoxuanjiang", boat.transform, -2, -1);
        boat.waveFX2 = Kit.Add<ParticleSystem>("WaveFX2", boat.transform, -1, -1);

        m.BG1 = Kit.Sprite("BG1", null, 0, 0, 40);
        m.BG2 = Kit.Sprite("BG2", null, 0, 0, 41);
        // BG2 sits behind BG1 at z 41 and starts with alpha 0.
        m.BG2.color = new Color(1, 1, 1, 0);
        m.clouds_changeable = Kit.Obj("Clouds").transform;
        // Two cloud sprites with the listed names, both at (0, 8, 30) under Clouds.
        foreach (var n in new[] { "云1", "云5" }) Kit.Sprite(n, m.clouds_changeable, 0, 8, 30);
        m.rocks_changeable = Kit.Obj("Rocks").transform;
        Kit.Sprite("Rock1", m.rocks_changeable, 0, -1, 30);
        // The 100f makes the array float; indices follow the list, not x: StormTri4 at 250 lies
        // between StormTri1 at 200 and StormTri2 at 280.
        m.stormTri = new[] { 100f, 200, 280, 290, 250 }.Select((x, i) => Kit.Trigger("StormTri" + i, null, x)).ToArray();
        m.waveTri = Kit.Trigger("WaveTri", null, 225);
        m.waveTri2 = Kit.Trigger("WaveTri2", null, 270);
        // At 30, before the box at 40.
        m.treasureTri = Kit.Trigger("TreasureTri", null, 30);
        m.endTri = Kit.Trigger("EndTri", null, 300, 0, true);
        m.waveMaker = Kit.Obj("WaveMaker", null, 251.4f, -1.2f).transform;
        m.fingerGuideClick = Level<Scene3Manager, Scene3Boat>.Guide("FingerGuideClick", 321, 0);

        // A loose coin template, not a Collectable, so it has no collectionTarget; it becomes the
        // box's coin prefab below.
        var coin = Kit.Sprite("Coin").gameObject;
        coin.AddComponent<Rigidbody>().isKinematic = true;
        Kit.Box(coin, 0.5f, 0.5f, 0.5f, true);
        coin.AddComponent<Animator>();
        coin.AddComponent<CoinCollection>();
        var box = level.Collectable<TreasureboxCollection>("Treasurebox", 40, true);
        // Collectable placed the box at (40, -1); it is lifted to (40, 1.5), and the one
        // BoxCollider that Collectable added grows to 2 by 2.
        box.transform.position = new Vector3(40, 1.5f, 0);
        box.GetComponent<BoxCollider>().size = new Vector3(2, 2, 1);
        box.coinPrefab = Kit.Prefab(coin);
        // Stands at the box's own position and is stored on the box, not on the manager.
        box.fingerGuideClick = Level<Scene3Manager, Scene3Boat>.Guide("BoxFingerGuide", 40, 1.5f);
        // Built as a hidden child of the box.
        Kit.Sprite("OpenBox", box.transform).gameObject.SetActive(false);
        m.treasurebox = box;
        Device(level, "Qidianzhuangzhi", 70, CollectionItemType.Qidianzhuangzhi);
        Device(level, "Tuijinzhuangzhi", 140, CollectionItemType.Tuijinzhuangzhi);

        var dino = Kit.Sprite("Sanjiaolong", null, 330, 0).gameObject;
        dino.AddComponent<Animator>();
        m.sanjiaolong = dino.AddComponent<SanjiaolongStatus>();
        m.sanjiaolong.gameManager = m;
        // Pairs of x and facing: sharks at 317, 321 and 325, with -1 mirroring the first and last.
        m.shayus = new[] { (317f, -1), (321f, 1), (325f, -1) }.Select((s, i) =>
        {
            var shark = Kit.Sprite("Shayu", null, s.Item1, -2.3f);
            shark.transform.localScale = new Vector3(s.Item2, 1, 1);
            shark.enabled = false;
            // The sprite and box start disabled.
            Kit.Box(shark.gameObject, 2, 1, 1, true).enabled = false;
            Kit.Sprite("ShayuBody" + i, shark.transform).gameObject.AddComponent<Animator>();
            // Local (30, -5) scales with the shark: the mirrored first one puts it at world x 287,
            // the middle one at 351.
            Kit.Obj("ShayuLeave" + i, shark.transform, 30, -5);
            var a = shark.gameObject.AddComponent<ShayuAnimation>();
            // Loop time 2 to 3 and loop distance 1 to 2.
            a.loopTimeMin = 2; a.loopTimeMax = 3; a.loopDistanceMin = 1; a.loopDistanceMax = 2;
            a.eatFX = Kit.Add<ParticleSystem>("EatFX" + i, shark.transform);
            return a;
        }).ToArray();
        m.basket = Kit.Sprite("Basket", null, 313, 0.5f).transform;
        m.fish = Kit.Sprite("BasketFish", m.basket, 0, 0.5f).transform;
        // The fish in the basket starts hidden.
        m.fish.gameObject.SetActive(false);
        var fish = Kit.Sprite("fishPrefab").gameObject;
        // The template is given mass 0.05, drag 1 and a trigger box, then stored as the manager's
        // fish prefab.
        var body = fish.AddComponent<Rigidbody>();
        body.mass = 0.05f;
        body.drag = 1;
        Kit.Box(fish, 0.5f, 0.5f, 0.5f, true);
        fish.AddComponent<Scene3Fish>();
        m.fishPrefab = Kit.Prefab(fish);
    }

    /// <summary>A device floating in a shell at x: the boat breaks it open and it flies onto the boat.</summary>
    static void Device(Level<Scene3Manager, Scene3Boat> level, string name, float x, CollectionItemType type)
    {
        // A coin-like collectable that needs no touch, bobbing with Floating radius 0.2.
        var item = level.Collectable<ItemCollection>(name, x, false);
        item.gameObject.AddComponent<Floating>().radius = 0.2f;
        item.itemType = type;
        item.water = level.water;
        item.brokeAnimation = new[] { new Sprite { name = "broke1" }, new Sprite { name = "broke2" } };
        Kit.Sprite("Shell", item.transform);
        var device = Kit.Obj(name + "Device", item.transform);
        device.AddComponent<MeshRenderer>();
        device.AddComponent<Animator>();
        device.AddComponent<Rigidbody>().useGravity = false;
        Kit.Box(device, 0.5f, 0.5f, 0.5f, true);
        // The device child starts hidden and has a gravity-free Rigidbody with a trigger box.
        device.SetActive(false);
        // Both devices get a mount at the same boat-local spot (-1, 0.5), each with a Step child
        // 0.5 above.
        item.itemMoveTarget = Kit.Obj(name + "Mount", level.boat.transform, -1, 0.5f).transform;
        Kit.Obj("Step", item.itemMoveTarget, 0, 0.5f);
    }
}
