/*
 * Builds level 6 through a Level object that supplies the Scene6Manager and Scene6Boat, then fills
 * their fields with what this level needs: triggers placed along the route, particle systems, the
 * octopus, two ice floes, an iceberg, the Zhongtoulong sprite, the ship the boat hooks, and the
 * boat's hook and rope. Some objects are shared: one ZhongtoulongStatus goes to both manager and
 * boat, and the manager's rope end is the same hook transform the boat holds.
 */
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// Level 6: the octopus at 60, snow at 100, ice floes at 120 and 140, night from 150 to 240,
    /// and the hook boss from 295, where the boat stops at 310.4 and hooks the research ship.
    /// </summary>
    static void Scene6()
    {
        var level = new Level<Scene6Manager, Scene6Boat>(6);
        var m = level.manager;
        var boat = level.boat;
        boat.luoxuanjiang = Kit.Add<Luoxuanjiang>("Luoxuanjiang", boat.transform, -2, -1);
        boat.waveFX2 = Kit.Add<ParticleSystem>("WaveFX2", boat.transform, -1, -1);
        m.bgMaterial = new Material { name = "Background" };

        m.zhangyuTri = Kit.Trigger("ZhangyuTri", null, 60, 0, true);
        m.snowTri = Kit.Trigger("SnowTri", null, 100);
        // Each trigger is named after its index in this list, not after its position: NightTri0
        // stands at 180, NightTri1 at 150, NightTri2 at 200 and NightTri3 at 240, and m.NightTri
        // keeps that order.
        m.NightTri = new[] { 180f, 150, 200, 240 }.Select((x, i) => Kit.Trigger("NightTri" + i, null, x)).ToArray();
        m.endTri = Kit.Trigger("EndTri", null, 295, 0, true);
        m.snow = Kit.Obj("Snow");
        m.snow.SetActive(false);
        m.iceParticle = Kit.Add<ParticleSystem>("IceParticle");
        m.iceParticle1 = Kit.Add<ParticleSystem>("IceParticle1");
        m.iceParticle2 = Kit.Add<ParticleSystem>("IceParticle2");
        m.iceParticle3 = Kit.Add<ParticleSystem>("IceParticle3");
        m.fingerGuideSlide = Level<Scene6Manager, Scene6Boat>.Guide("FingerGuideSlide", 326, -0.5f);
        m.fingerGuideClick = Level<Scene6Manager, Scene6Boat>.Guide("FingerGuideClick", 326, -0.5f);

        // In front of the boat's hull, so that a tap reaches it.
        var octopus = Kit.Sprite("Zhangyu", null, 70, -6, -2).gameObject;
        m.zhangyu = octopus.AddComponent<Animator>();
        // The octopus's box collider starts disabled, so raycasts miss it until something turns it
        // on.
        Kit.Box(octopus, 3, 3, 2).enabled = false;
        octopus.AddComponent<Scene6Zhangyu>();
        Kit.Sprite("ZhangyuBody", octopus.transform);
        Kit.Sprite("ZhangyuEyes", octopus.transform, 0, 1).gameObject.SetActive(false);
        m.fingerGuideClick_Zhangyu = Level<Scene6Manager, Scene6Boat>.Guide("FingerGuideClickZhangyu", 0, 0, octopus.transform);

        foreach (var x in new[] { 120f, 140f })
        {
            var ice = Kit.Sprite("Ice", null, x, -1.3f).gameObject;
            ice.AddComponent<SphereCollider>().isTrigger = true;
            ice.AddComponent<Floating>().radius = 0.1f;
            ice.AddComponent<Scene6Ice>();
            for (int i = 0; i < 5; i++)
            {
                // Five pieces sit across the floe at local x -0.8, -0.4, 0, 0.4 and 0.8. Each one
                // is kinematic, so physics does not move it, and its box starts disabled.
                var piece = Kit.Sprite("IcePiece" + i, ice.transform, i * 0.4f - 0.8f);
                piece.gameObject.AddComponent<Rigidbody>().isKinematic = true;
                Kit.Box(piece.gameObject, 0.4f, 0.4f, 0.4f, true).enabled = false;
            }
        }
        var iceberg = Kit.Obj("Iceberg", null, 260, 6);
        Kit.Box(iceberg, 4, 4, 2, true);
        iceberg.AddComponent<ParticleTrigger>().boat = boat;

        var dino = Kit.Sprite("Zhongtoulong", null, 332, 1).gameObject;
        dino.AddComponent<Animator>();
        // One ZhongtoulongStatus is stored on both the manager and the boat, so both read and
        // change the same state.
        m.zhongtoulong = boat.zhongtoulong = dino.AddComponent<ZhongtoulongStatus>();
        var ship = Kit.Obj("Ship", null, 326, -0.5f);
        m.kaochachuan = Kit.Obj("kaochachuan", ship.transform).transform;
        var capsule = m.kaochachuan.gameObject.AddComponent<CapsuleCollider>();
        capsule.enabled = false;
        // FloatingNewObject needs this Rigidbody and applies no buoyancy while it is kinematic, so
        // the ship only floats once isKinematic is cleared.
        m.kaochachuan.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        m.kaochachuan.gameObject.AddComponent<FloatingNewObject>();
        var hull = Kit.Sprite("考察船3", m.kaochachuan, 0, 0, -1).transform;
        hull.localRotation = Quaternion.Euler(0, 0, 30);
        Kit.Box(hull.gameObject, 5, 3, 2);
        // The hook target is parented to the ship, so it moves with it.
        boat.hookTarget = Kit.Obj("HookTarget", m.kaochachuan, -2, 1).transform;

        var hook = Kit.Obj("Hook", boat.transform, 3.5f, 0.5f);
        // A gravity scale of zero keeps the hook from falling under 2D gravity.
        hook.AddComponent<Rigidbody2D>().gravityScale = 0;
        Kit.Sprite("HookSprite", hook.transform);
        boat.hook = hook.transform;
        m.rope = Kit.Obj("Rope", boat.transform, 1.5f, 1).transform;
        for (int i = 0; i < 3; i++) Kit.Obj("RopePoint" + i, m.rope, i * 0.5f);
        m.ropeStartPos = Kit.Obj("RopeStart", boat.transform, 1, 1.5f).transform;
        m.ropeEndPos = hook.transform;
    }
}
