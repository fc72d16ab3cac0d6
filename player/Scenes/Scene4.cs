/*
 * Builds level 4 on top of Level: backgrounds and water renderers, night and wave triggers, Yulong
 * with its colliders and guide, the life ring, rope and wheel on the boat, two floats with
 * Xunmenglong built by the local Float function, and a tower with its turning parts. Yulong, the
 * wheel and the manager take the same UserInput, WaterTester and boat that Level built.
 */
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// Level 4: the ichthyosaur from 40, night from 150 to 220, waves from 160, and the rescue
    /// from 295, where the boat stops at 310.4 and reels in the two floats right of it.
    /// </summary>
    static void Scene4()
    {
        var level = new Level<Scene4Manager, Scene4Boat>(4);
        var m = level.manager;
        var boat = level.boat;
        m.waterPlane = level.water;
        boat.luoxuanjiang = Kit.Add<Animator>("Luoxuanjiang", boat.transform, -2, -1);
        boat.waveFX2 = Kit.Add<ParticleSystem>("WaveFX2", boat.transform, -1, -1);

        m.BG1 = Kit.Sprite("BG1", null, 0, 0, 40);
        m.BG2 = Kit.Sprite("BG2", null, 0, 0, 41);
        m.BG2.color = new Color(1, 1, 1, 0);
        m.waterSR = Kit.Sprite("WaterSprite", null, 0, -3);
        m.waterMR1 = Kit.Add<MeshRenderer>("WaterMesh1", null, 0, -2);
        m.waterMR2 = Kit.Add<MeshRenderer>("WaterMesh2", null, 0, -4);
        // Listed out of x order: index 0 at 220, index 1 at 150.
        m.nightTri = new[] { Kit.Trigger("NightTri0", null, 220), Kit.Trigger("NightTri1", null, 150) };
        // Indices follow the list: WaveTri1 at 160 is the first in x.
        m.waveTri = new[] { 180f, 160, 200, 240, 260 }.Select((x, i) => Kit.Trigger("WaveTri" + i, null, x)).ToArray();
        m._waveTri = Kit.Trigger("_WaveTri", null, 190);
        m._waveTri2 = Kit.Trigger("_WaveTri2", null, 230);
        m.endTri = Kit.Trigger("EndTri", null, 295, 0, true);
        // At 40, well before Yulong at 110; only it and EndTri get onlyActiveOne.
        m.yulongTri = Kit.Trigger("YulongTri", null, 40, 0, true);
        m.waveMaker = Kit.Obj("WaveMaker", null, 257.5f, -1.2f).transform;
        // One unit left of the boat's stop at 310.4; the click guide at 318 matches the first
        // float.
        m.fingerGuideRotate = Level<Scene4Manager, Scene4Boat>.Guide("FingerGuideRotate", 309.4f, 0);
        m.fingerGuideClick = Level<Scene4Manager, Scene4Boat>.Guide("FingerGuideClick", 318, -1.5f);

        var yulong = Kit.Sprite("Yulong", null, 110, -2.5f).gameObject;
        yulong.AddComponent<Animator>();
        var capsule = yulong.AddComponent<CapsuleCollider>();
        capsule.radius = 1.5f;
        capsule.height = 4;
        // Direction 0 lays the 4-long capsule along x, spanning 108 to 112; a solid 3 by 1 box is
        // added too.
        capsule.direction = 0;
        Kit.Box(yulong, 3, 1, 1);
        Kit.Sprite("Bubble", yulong.transform, 0, 2).gameObject.SetActive(false);
        m.yulong = yulong.AddComponent<YulongAnimation>();
        m.yulong.userInput = level.input;
        m.yulong.waterPlane = level.water;
        m.yulong.boat = boat;
        // A child of Yulong at local zero, so it follows Yulong.
        m.yulong.fingerGuideClick = Level<Scene4Manager, Scene4Boat>.Guide("YulongFingerGuide", 0, 0, yulong.transform);
        m.yulong.collectionFXSprite = new Sprite { name = "touched" };

        var ring = Kit.Sprite("Jiushengquan", boat.transform, 1, 0);
        // The ring rides on the boat at (1, 0) with its Floating disabled; the same transform is
        // both jiushengquan and ropeEndPos.
        ring.gameObject.AddComponent<Floating>().enabled = false;
        Kit.Sprite("RingOnRope", ring.transform).gameObject.SetActive(false);
        m.jiushengquan = ring.transform;
        m.rope = Kit.Obj("Rope", boat.transform, -1, 1).transform;
        // Rope points at local x 0, 0.5 and 1 under Rope at boat-local (-1, 1), where the wheel
        // also sits.
        for (int i = 0; i < 3; i++) Kit.Obj("RopePoint" + i, m.rope, i * 0.5f);
        m.ropeEndPos = ring.transform;
        var wheel = Kit.Sprite("Wheel", boat.transform, -1, 1).gameObject.AddComponent<WheelController>();
        wheel.manager = m;
        wheel.userInput = level.input;
        m.wheel = wheel;
        XunmenglongStatus Float(float x, int i)
        {
            // Each float is a Boss parent with a solid 2 by 2 box, the dinosaur at local (0, 1)
            // and a RingTarget at (0, -0.3); both parents share the name Boss, so a lookup by that
            // name cannot tell them apart.
            var boss = Kit.Sprite("Boss", null, x, -1.5f).gameObject;
            Kit.Box(boss, 2, 2, 1);
            var dino = Kit.Sprite("Xunmenglong" + i, boss.transform, 0, 1).gameObject;
            dino.AddComponent<Animator>();
            Kit.Obj("RingTarget" + i, boss.transform, 0, -0.3f);
            return dino.AddComponent<XunmenglongStatus>();
        }
        m.m_xunmenglong = Float(318, 1);
        m.m_xunmenglong2Th = Float(324, 2);

        var tower = Kit.Add<TowerController>("Tower", null, 250, 5, 20);
        // Turning parts at tower-local x 0 and 6, the fast one at 12, with the tower at (250, 5,
        // 20).
        tower.fengche = new[] { Kit.Sprite("Fengche1", tower.transform).transform, Kit.Sprite("Fengche2", tower.transform, 6).transform };
        tower.fengche_fast = Kit.Sprite("FengcheFast", tower.transform, 12).transform;
    }
}
