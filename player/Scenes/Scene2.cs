/*
 * Builds level 2 on top of Level: a second camera and liquid water wired into the camera follow,
 * the triggers that Scene2Manager receives, two rail pieces, fish groups and turtles, a fish
 * riding on the boat, the spray kit on the boat, the lava, the fires and the dinosaur. One splash
 * prefab is shared by all fish, in the water and on board. Rail and Fish are the helpers for
 * repeated pieces.
 */
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// Level 2: flying fish from x 10, turtles at 30, the rail from 65 to 95, and the fire boss
    /// from 110, where the boat stops at 124.35 and sprays water up to the right.
    /// </summary>
    static void Scene2()
    {
        var level = new Level<Scene2Manager, Scene2Boat>(2);
        var m = level.manager;
        var boat = level.boat;
        var cam = Camera.main;
        // A child of the main camera at local zero, so it sits at the camera's position and moves
        // with it.
        var cam2 = Kit.Add<Camera>("LiquidCamera", cam.transform);
        m.liquidWater = Kit.Add<MeshRenderer>("LiquidWater", null, 0, -1.5f);
        level.follow.camera2th = cam2;
        level.follow.liquidWaterPlane = m.liquidWater.transform;

        m.feiyuResetTri1 = Kit.Trigger("FeiyuResetTri1", null, 10);
        m.feiyuTri1 = Kit.Trigger("FeiyuTri1", null, 20);
        m.haiguiTri = Kit.Trigger("HaiguiTri", null, 30);
        m.feiyuResetTri2 = Kit.Trigger("FeiyuResetTri2", null, 40);
        m.feiyuTri2 = Kit.Trigger("FeiyuTri2", null, 50);
        m.feiyu2Tri = Kit.Trigger("Feiyu2Tri", null, 60);
        m.m_railwayStart = Kit.Trigger("RailwayStart", null, 65);
        // Only this middle rail trigger is set with onlyActiveOne; the start at 65 and end at 95
        // are not.
        m.railwayTri = Kit.Trigger("RailwayTri", null, 80, 0, true);
        m.m_railwayEnd = Kit.Trigger("RailwayEnd", null, 95);
        m.bossTri = Kit.Trigger("BossTri", null, 110);
        m.RailwayPos = new[] { Kit.Obj("RailwayPos0", null, 70).transform, Kit.Obj("RailwayPos1", null, 85).transform };
        // With Rail's 12-wide bounds, the piece at 77 spans 71 to 83 and the one at 90 spans 84 to
        // 96.
        m.m_railwayFerr = new[] { Rail("Guidao", 77), Rail("Guidao2", 90) };
        // The renderer of the second piece, Guidao2 at x 90; Point0 is made a child at its origin.
        m.railwayMR = m.m_railwayFerr[1].GetComponent<MeshRenderer>();
        Kit.Obj("Point0", m.railwayMR.transform);
        // At (128.5, 2.1), the position of the first fire.
        m.fingerGuide = Level<Scene2Manager, Scene2Boat>.Guide("FingerGuide", 128.5f, 2.1f);

        var splash = Kit.Prefab(Kit.Sprite("WaterSplash").gameObject);
        // Fish spaced 2 apart at y -3: Feiyu1_ at 40, 42, 44; Feiyu2_ at 70, 72, 74; Feiyu3_ at
        // 75, 77.
        m.ani_feiyu = Fish("Feiyu1_", 3, 40, splash);
        m.ani_feiyu2 = Fish("Feiyu2_", 3, 70, splash);
        m.ani_feiyu3 = Fish("Feiyu3_", 2, 75, splash);
        m.haigui = Enumerable.Range(0, 2).Select(i =>
        {
            // Turtles at x 45 and 49; each path is one world point at (0, -2.5), since it has no
            // parent.
            var turtle = Kit.Sprite("Haigui" + i, null, 45 + i * 4, -2.5f).gameObject;
            turtle.AddComponent<Animator>();
            var h = turtle.AddComponent<HaiguiAnimation>();
            h.path = new[] { Kit.Obj("HaiguiPath" + i, null, 0, -2.5f).transform };
            // The cast makes Select yield BaseAnimalAnimation, so ToArray builds an array of that
            // element type rather than of HaiguiAnimation.
            return (BaseAnimalAnimation)h;
        }).ToArray();

        var onBoard = Kit.Sprite("Feiyu", boat.transform, -8, -2).gameObject;
        // The on-board fish starts with its extra MeshRenderer and its solid box disabled.
        onBoard.AddComponent<MeshRenderer>().enabled = false;
        Kit.Box(onBoard, 1, 1, 1).enabled = false;
        onBoard.AddComponent<Animator>();
        var fish = onBoard.AddComponent<FeiyuAnimation>();
        fish.boatTarget = Kit.Obj("FeiyuSeat", boat.transform, 0.5f, 1).transform;
        // No parent and no position, so the leave target sits at the world origin.
        fish.leaveTarget = Kit.Obj("FeiyuLeave").transform;
        fish.waterSplashFX = splash;
        boat.feiyu = fish;
        boat.waveFX2 = Kit.Add<ParticleSystem>("WaveFX2", boat.transform, -1, -1);
        boat.luoxuanjiang = Kit.Add<Animator>("Luoxuanjiang", boat.transform, -2, -1);

        Kit.Add<LPManager>("LPManager");
        var nozzle = Kit.Obj("Nozzle", boat.transform, 1, 1.5f);
        var spray = Kit.Obj("WaterSpawner", nozzle.transform);
        // Velocity (8, 6) sends the spray up and right, rising 0.75 per unit across.
        spray.AddComponent<LPParticleGroupBox>().LinearVelocity = new Vector2(8, 6);
        spray.AddComponent<LPSpawner>();
        spray.AddComponent<FingerDownDetector>();
        spray.AddComponent<FingerUpDetector>();
        spray.AddComponent<DragRecognizer>();
        var water = spray.AddComponent<WaterControl>();
        water.ParticleTarget = Kit.Obj("ParticleTarget");
        water.TrsCamera = cam;
        // Built inactive and handed to the boat; while inactive, GameObject.Find cannot reach it
        // by name.
        spray.SetActive(false);
        boat.particleSpawner = spray;
        var lava = Kit.Obj("Lava", null, 130, -6);
        // Velocity (0, 2) drives the lava straight up from (130, -6); spawnOnStart is set on its
        // spawner.
        lava.AddComponent<LPParticleGroupBox>().LinearVelocity = new Vector2(0, 2);
        m.spawner3 = lava.AddComponent<LPParticleSpawner>();
        m.spawner3.spawnOnStart = true;

        // Within the spray's reach from the nozzle at the boss spot (125.35, 0.5), so that water
        // aimed by a finger on a fire reaches it.
        m.fires = Kit.Obj("fires");
        foreach (var (x, y) in new[] { (128.5f, 2.1f), (131.5f, 2.1f), (133, 0.2f) })
            Kit.Sprite("Fire", m.fires.transform, x, y).gameObject.AddComponent<FireRayCaster>().halfHeight = 1.5f;
        // At 136, past the last fire at 133.
        var dino = Kit.Sprite("Fujielong", null, 136, -0.5f).gameObject;
        dino.AddComponent<Animator>();
        dino.AddComponent<FujielongStatus>();
        dino.AddComponent<FujielongRayCaster>();
    }

    /// <summary>
    /// A rail piece just under the boat's hull, so that the boat rides up onto it; its collider
    /// comes on between the rail triggers.
    /// </summary>
    static Ferr2DT_PathTerrain Rail(string name, float x)
    {
        var go = Kit.Obj(name, null, x, -3.5f);
        go.AddComponent<MeshRenderer>();
        var c = go.AddComponent<MeshCollider>();
        // The mesh holds only bounds, 12 by 1 by 10 around the piece's origin; at y -3.5 that
        // spans -4 to -3, against the boat sphere's lowest point of -3.11 at its start height.
        c.sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(12, 1, 10)) };
        // Built disabled.
        c.enabled = false;
        return go.AddComponent<Ferr2DT_PathTerrain>();
    }

    /// <summary>A group of flying fish waiting under the water at x.</summary>
    static FeiyuAnimation[] Fish(string name, int count, float x, GameObject splash) =>
        Enumerable.Range(0, count).Select(i =>
        {
            // Fish placed 2 apart from x, at y -3.
            var go = Kit.Sprite(name + i, null, x + i * 2, -3).gameObject;
            go.AddComponent<Animator>();
            var f = go.AddComponent<FeiyuAnimation>();
            f.waterSplashFX = splash;
            return f;
        }).ToArray();
}
