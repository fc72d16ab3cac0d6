/*
 * Builds level 1 on top of Level: the triggers that Scene1Manager receives, the free birds, the
 * cannon parts and birds riding on the boat, a coin and a duck, the seaweed, and the boss with its
 * hit points. The cannon ball and the shot effect become prefabs through Kit.Prefab and are stored
 * on the boat rather than left in the scene. Bird serves both the free birds and those carried by
 * the boat; the parent decides which.
 */
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// Level 1: sea birds from x 30, a coin and a duck, the seaweed from 180 (stop at 200), and
    /// the octopus boss from 280.
    /// </summary>
    static void Scene1()
    {
        var level = new Level<Scene1Manager, Scene1Boat>(1);
        var m = level.manager;
        var boat = level.boat;

        m.hainiaoResetTri = Kit.Trigger("HainiaoResetTri", null, 30);
        m.hainiaoTri = Kit.Trigger("HainiaoTri", null, 50);
        m.maweizaoTri = Kit.Trigger("MaweizaoTri", null, 180);
        // The last argument sets onlyActiveOne through Kit.Trigger; only this trigger and BossTri
        // get true.
        m.maweizao2Tri = Kit.Trigger("Maweizao2Tri", null, 200, 0, true);
        m.bossTri = Kit.Trigger("BossTri", null, 280, 0, true);
        // Birds at x 60, 63 and 66; for the first, dx 20 and dy 15 give path points (66.67, 5),
        // (73.33, 10) and (80, 15).
        m.hainiao = Enumerable.Range(0, 3).Select(i => Bird("Hainiao" + i, null, 60 + i * 3, 0, 20, 15)).ToArray();
        // The slide guide stands over the weeds at 206 to 210; the click guide stands at the
        // octopus's x of 318.
        m.fingerGuideSlide = Level<Scene1Manager, Scene1Boat>.Guide("FingerGuideSlide", 208, 0);
        m.fingerGuideClick = Level<Scene1Manager, Scene1Boat>.Guide("FingerGuideClick", 318, 0);
        // Three, the number of Weed objects built below.
        m.maweizaoNumber = 3;

        // Boat children at local (-20, 12); for i 0, dx 18 and dy -10.8 give path points (-14,
        // 8.4), (-8, 4.8) and (-2, 1.2), also boat children, so the path rides along.
        boat.hainiaos = Enumerable.Range(0, 2).Select(i => Bird("BoatBird" + i, boat.transform, -20, 12, 18 + i, -10.8f)).ToArray();
        boat.paodan = Kit.Add<Animator>("Paodan", boat.transform, 1, 1);
        boat.paodanSprite = new Sprite { name = "paodan" };
        boat.paotai = Kit.Obj("Paotai", boat.transform, 1, 1).transform;
        Kit.Obj("Barrel", boat.paotai);
        Kit.Obj("Muzzle", boat.paotai, 1.5f, 0.5f);
        boat.paodanFX = Kit.Prefab(Kit.Sprite("PaodanFX").gameObject);
        // A loose template object: mass 0.02, a 0.5 trigger box and Scene1Paodan, then stored as
        // the boat's shot prefab.
        var ball = Kit.Sprite("paodan").gameObject;
        ball.AddComponent<Rigidbody>().mass = 0.02f;
        Kit.Box(ball, 0.5f, 0.5f, 0.5f, true);
        ball.AddComponent<Scene1Paodan>();
        boat.paodanPrefab = Kit.Prefab(ball);

        level.Collectable<CoinCollection>("Coin", 80, false);
        // The duck needs a touch (true) while the coin does not; only the duck also gets Floating.
        level.Collectable<FloatingCollection>("Duck", 110, true).gameObject.AddComponent<Floating>().radius = 0.2f;

        // At 190, between MaweizaoTri at 180 and Maweizao2Tri at 200.
        var curl = Kit.Obj("Maweizao", null, 190, -1.5f);
        curl.AddComponent<Animator>();
        Kit.Box(curl, 1, 2, 1, true);
        for (int i = 0; i < 3; i++)
        {
            var weed = Kit.Add<Animator>("Weed" + i, null, 206 + i * 2, -1);
            for (int j = 0; j < 2; j++)
            {
                // Cut1 and Cut2 sit at local y 0 and 1.5; their 1.4-high boxes span -0.7 to 0.7
                // and 0.8 to 2.2, leaving a 0.1 gap.
                var piece = Kit.Obj("Cut" + (j + 1), weed.transform, 0, j * 1.5f);
                piece.layer = LayerMask.NameToLayer("Interactive");
                Kit.Box(piece, 0.6f, 1.4f, 1, true);
            }
        }

        var octopus = Kit.Sprite("BossZhangyu", null, 318, 0).gameObject;
        // Not a trigger: a solid 4 by 4 box.
        Kit.Box(octopus, 4, 4, 2);
        octopus.AddComponent<Animator>();
        octopus.AddComponent<ZhangyuInstance>().maxHitNum = 3;
        // Three hit positions, (316, -1), (317, 0) and (318, 1), one for each of the octopus's
        // maxHitNum of 3.
        boat.zhangyuHitPos = Enumerable.Range(0, 3).Select(i => Kit.Obj("HitPos" + i, null, 316 + i, -1 + i).transform).ToArray();
        var jianlong = Kit.Sprite("Jianlong", null, 324, 1).gameObject;
        jianlong.AddComponent<Animator>();
        jianlong.AddComponent<JianlongStatus>();

        var tools = Kit.Obj("GetUserInput");
        tools.AddComponent<TapRecognizer>();
        tools.AddComponent<DragRecognizer>();
        tools.AddComponent<FingerDownDetector>();
        tools.AddComponent<GetUserInput>();
        tools.AddComponent<InputHelper>();
        // The offset's z of 40 added to the camera's z of -10 gives 30, the z the sky is built at.
        var sky = Kit.Sprite("Sky", null, 0, 0, 30).gameObject.AddComponent<CameraMove>();
        sky.target = Camera.main.transform;
        sky.offSet = new Vector3(0, 0, 40);
    }

    /// <summary>
    /// A bird with its animator and a path of three points (dx, dy apart); it floats on the spot,
    /// unless it rides on a parent such as the boat.
    /// </summary>
    static HainiaoAnimation Bird(string name, Transform parent, float x, float y, float dx, float dy)
    {
        var go = Kit.Sprite(name, parent, x, y).gameObject;
        go.AddComponent<Animator>();
        if (parent == null) go.AddComponent<Floating>().radius = 0.1f;
        var bird = go.AddComponent<HainiaoAnimation>();
        // Range 1 to 3 takes a third, two thirds and all of (dx, dy), so the last point is (x +
        // dx, y + dy); the points share the bird's parent.
        bird.path = Enumerable.Range(1, 3).Select(i => Kit.Obj(name + "Path" + i, parent, x + dx * i / 3f, y + dy * i / 3f).transform).ToArray();
        return bird;
    }
}
