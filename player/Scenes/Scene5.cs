/*
 * Builds level 5 on top of Level: three backgrounds, clouds, fog, rock and water renderers, storm,
 * fog and rail triggers, two rail pieces with Scene5RailwaySound, two sucker fish with targets on
 * the boat, a fan kit on the boat, a field of fog pieces and the mother, tree and flowers past it.
 * The fan transform is shared by the manager and the boat. The sucker fish start inactive under
 * one parent.
 */
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// Level 5: sucker fish from 40, storms from 100 to 190, the rail from 200 to 250, and the fog
    /// boss from 295, where the boat stops at 310.4 and its fan blows the fog right of it.
    /// </summary>
    static void Scene5()
    {
        var level = new Level<Scene5Manager, Scene5Boat>(5);
        var m = level.manager;
        var boat = level.boat;
        boat.luoxuanjiang = Kit.Add<Animator>("Luoxuanjiang", boat.transform, -2, -1);
        boat.waveFX2 = Kit.Add<ParticleSystem>("WaveFX2", boat.transform, -1, -1);
        m.liquidWater = Kit.Add<MeshRenderer>("LiquidWater", null, 0, -1.5f);

        m.BG1 = Kit.Sprite("BG1", null, 0, 0, 40);
        m.BG2 = Kit.Sprite("BG2", null, 0, 0, 41);
        m.BG3 = Kit.Sprite("BG3", null, 0, 0, 42);
        // The chained assignment gives both BG2 and BG3 alpha 0.
        m.BG2.color = m.BG3.color = new Color(1, 1, 1, 0);
        m.clouds_changeable = Kit.Obj("Clouds").transform;
        Kit.Sprite("Cloud", m.clouds_changeable, 0, 8, 30);
        m.fog_changeable = Kit.Obj("Fogs").transform;
        Kit.Sprite("Fog", m.fog_changeable, 0, 2, 20);
        m.rock = Kit.Sprite("Rock", null, 0, -1, 30);
        Kit.Sprite("RockTop", m.rock.transform);
        Kit.Add<ParticleSystem>("RockSpray", m.rock.transform);
        m.waterSR = Kit.Sprite("WaterSprite", null, 0, -3);
        m.waterMR1 = Kit.Add<MeshRenderer>("WaterMesh1", null, 0, -2);
        m.waterMR2 = Kit.Add<MeshRenderer>("WaterMesh2", null, 0, -4);
        // Indices follow the list: StormTri1 at 100 is the first in x.
        m.stormTri = new[] { 150f, 100, 170, 190 }.Select((x, i) => Kit.Trigger("StormTri" + i, null, x)).ToArray();
        m.m_fogTrigger = Kit.Trigger("FogTrigger", null, 120);
        m.m_fogTrigger2 = Kit.Trigger("FogTrigger2", null, 280);
        m.m_railwayStart = Kit.Trigger("RailwayStart", null, 200);
        m.m_railwayEnd = Kit.Trigger("RailwayEnd", null, 250);
        m.RailwayPos = new[] { Kit.Obj("RailwayPos0", null, 210).transform, Kit.Obj("RailwayPos1", null, 240).transform };
        // Both pieces are named Guidao; with Rail's 12-wide bounds they span 212 to 224 and 226 to
        // 238.
        m.m_railwayFerr = new[] { Rail("Guidao", 218), Rail("Guidao", 232) };
        foreach (var rail in m.m_railwayFerr) rail.gameObject.AddComponent<Scene5RailwaySound>();
        m.xipanyuTri = Kit.Trigger("XipanyuTri", null, 40, 0, true);
        m.endTri = Kit.Trigger("EndTri", null, 295, 0, true);
        // x 321.5 is the fourth fog column, 314 + 3 × 2.5, and y 4.75 lies midway between the fog
        // rows at 3.5 and 6.
        m.fingerGuideClick = Level<Scene5Manager, Scene5Boat>.Guide("FingerGuideClick", 321.5f, 4.75f);

        var school = Kit.Obj("Xipanyus");
        m.xipanyu = new[] { -1.5f, 1.5f }.Select((x, i) =>
        {
            // Targets are boat children at local (-1.5, -0.6) and (1.5, -0.6), each with a trigger
            // box.
            var target = Kit.Obj("XipanyuTarget" + i, boat.transform, x, -0.6f);
            Kit.Box(target, 0.5f, 0.5f, 0.5f, true);
            // In front of the boat, so that a tap reaches it rather than the boat's hull.
            var fish = Kit.Sprite("Xipanyu" + i, school.transform, 90 + i * 3, -1.6f, -2.5f).gameObject;
            fish.AddComponent<Animator>();
            // The box is 6 deep around z -2.5, spanning -5.5 to 0.5, so it reaches through the z 0
            // plane; a 0.2 trigger sphere is added beside it.
            Kit.Box(fish, 1, 1, 6, true);
            var tapArea = fish.AddComponent<SphereCollider>();
            tapArea.radius = 0.2f;
            tapArea.isTrigger = true;
            var sucker = fish.AddComponent<XipanyuAnimation>();
            sucker.userInput = level.input;
            sucker.targetPos = target.transform;
            sucker.boat = boat;
            return sucker;
        }).ToArray();
        // The whole school starts inactive, so neither fish shows until something activates
        // Xipanyus.
        school.SetActive(false);

        var fan = Kit.Obj("Chuifengji", boat.transform, 0.5f, 2).transform;
        // FanBody sits in a FanFrame under the fan, which is a boat child at (0.5, 2).
        Kit.Sprite("FanBody", Kit.Obj("FanFrame", fan).transform);
        Kit.Obj("FanStand", fan);
        Kit.Sprite("FanBlades", fan);
        m.Chuifengji = boat.chuifengji = fan;
        boat.chuan7 = Kit.Sprite("Chuan7", boat.transform);
        boat.chuan10 = Kit.Sprite("Chuan10", boat.transform);
        boat.particleCircle = Kit.Add<ParticleSystem>("ParticleCircle", fan);
        boat.particleLine = Kit.Add<ParticleSystem>("ParticleLine", fan);
        boat.line1 = Kit.Add<ParticleSystem>("Line1", fan);
        boat.line2 = Kit.Add<ParticleSystem>("Line2", fan);
        boat.line1.gameObject.SetActive(false);
        // Both lines start hidden.
        boat.line2.gameObject.SetActive(false);
        boat.lights = new[] { Kit.Add<ParticleSystem>("Light", fan) };
        boat.touchInterval = 0.05f;

        m.bossFog = Kit.Obj("bossFog").transform;
        for (int i = 0; i < 14; i++)
        {
            // i % 7 picks the column and i < 7 the row: i 9 gives x 314 + 2 × 2.5 = 319 at y 6;
            // columns run 314 to 329.
            var fog = Kit.Sprite("BossFog" + i, m.bossFog, 314 + i % 7 * 2.5f, i < 7 ? 3.5f : 6);
            // BoxCollider2D uses 2D physics, unlike the 3D colliders in the rest of the scene.
            fog.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
            fog.gameObject.AddComponent<Scene5Fog>();
        }
        var mother = Kit.Sprite("Jialong", null, 335, 0).gameObject;
        mother.AddComponent<Animator>();
        m.jialong = mother.AddComponent<JialongAnimation>();
        m.yezishu = Kit.Add<Animator>("Yezishu", null, 340, 2).transform;
        m.flower = Kit.Obj("Flowers", null, 330, 0).transform;
        // Flower0 and Flower1 sit at local x 0 and 1 under Flowers at 330, each with Floating
        // disabled.
        for (int i = 0; i < 2; i++) Kit.Sprite("Flower" + i, m.flower, i).gameObject.AddComponent<Floating>().enabled = false;
    }
}
