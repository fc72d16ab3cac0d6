using System.Linq;
using UnityEngine;

/// <summary>The screens before a level: title ride, menu and level chooser.</summary>
public static partial class Scenes
{
    static Transform[] Children(Transform parent, int count, string name, float spacing = 1) =>
        Enumerable.Range(0, count).Select(i => Kit.Obj(name + i, parent, i * spacing).transform).ToArray();

    static GameObject Button(string name, Transform parent, float x, float y) =>
        Kit.Box(Kit.Sprite(name, parent, x, y).gameObject, 3, 2, 1).gameObject;

    static ParticleSystem Particles(string name) => Kit.Add<ParticleSystem>(name);

    /// <summary>
    /// The endless ride: the boat stays at x -5 while part1 (looks 1 and 2) and part2 (looks 3 and
    /// 4) scroll past it, 33.4 apart; each look's trigger stands 8 left of its strip, so the look
    /// that the ride opens with has already passed the boat.
    /// </summary>
    static void Title()
    {
        Kit.MainCamera();
        var ui = Kit.Obj("TitleUI");
        ui.AddComponent<TapRecognizer>();
        ui.AddComponent<ScreenRaycaster>();
        var title = ui.AddComponent<TitleUIManager>();
        title.sceneBGs = Enumerable.Range(1, 4).Select(i => Kit.Sprite("BG" + i, null, 0, 0, 20)).ToArray();
        title.moveableObject = Enumerable.Range(0, 8).Select(i => Kit.Sprite("Prop" + i, null, 30).transform).ToArray();
        title.water = Kit.Sprite("Water", null, 0, -6);
        title.waterFront = Kit.Sprite("WaterFront", null, 0, -7);
        title.part1 = Kit.Obj("part1").transform;
        title.part2 = Kit.Obj("part2", null, 66.8f).transform;
        foreach (var part in new[] { title.part1, title.part2 })
            for (int i = 0; i < 2; i++)
            {
                var look = Kit.Obj("look" + i, part, i * 33.4f);
                Kit.Sprite("Door", look.transform, 8, -4);
                Kit.Trigger("Trigger", look.transform, -8, 0, false);
            }
        var boat = Kit.Sprite("Boat", null, -5, -5).gameObject;
        boat.AddComponent<Rigidbody>().isKinematic = true;
        Kit.Box(boat, 2, 1, 1);
        title.boat = boat.transform;
        title.hainiao = Kit.Sprite("Hainiao").transform;
        Children(title.hainiao, 3, "Point", 15);
        title.hainiaos = Enumerable.Range(0, 3).Select(i => Kit.Add<Animator>("Bird" + i).transform).ToArray();
        title.paths = Enumerable.Range(0, 3).Select(i => Kit.Obj("Path" + i).transform).ToArray();
        foreach (var path in title.paths) Children(path, 3, "Point", -10);
        title.rain = Particles("Rain");
        title.star = Particles("Star");
        title.snow = Particles("Snow");
        title.button = Button("Button", Kit.Obj("ButtonSlot", null, 0, -2).transform, 0, -8).transform;
        title.title = Kit.Obj("Title", null, 0, 10).transform;
        Kit.Sprite("TitleChinese", title.title);
        Kit.Sprite("TitleEnglish", title.title).gameObject.SetActive(false);
        title.fogs = Kit.Obj("Fogs").transform;
        title.fogs2 = Kit.Obj("Fogs2").transform;
        foreach (var fogs in new[] { title.fogs, title.fogs2 })
            for (int i = 0; i < 4; i++) Kit.Sprite("Fog" + i, fogs, 50);
        title.liuxings = Enumerable.Range(0, 8).Select(i => Kit.Add<Animator>("Liuxing" + i).transform).ToArray();
    }

    /// <summary>The menu: waves, a jumping fish, the boat sliding in, the title and the button.</summary>
    static void Menu()
    {
        Kit.MainCamera();
        var go = Kit.Obj("MainMenu");
        go.AddComponent<TapRecognizer>();
        go.AddComponent<ScreenRaycaster>();
        var menu = go.AddComponent<MainMenuUI_Sprite>();
        menu.wave = new[] { Kit.Sprite("Wave0", null, 0, -4).transform, Kit.Sprite("Wave1", null, 0, -5).transform };
        menu.wave3 = new Transform[0];
        menu.boat = Kit.Sprite("Boat", null, -12, -3).transform;
        menu.title = Kit.Sprite("Title", null, 0, 12).transform;
        menu.fish = Kit.Sprite("Fish", Kit.Obj("FishArea", null, -16, 4).transform).transform;
        menu.button = Button("Button", Kit.Obj("ButtonSlot", null, 0, -4).transform, 0, -8).transform;
    }

    /// <summary>
    /// The level chooser: a button per level, named after its scene, under a frame that shakes
    /// when it is tapped; lock sprites and chains until the unlock is bought, then the boats.
    /// </summary>
    static void Choose()
    {
        Kit.MainCamera();
        var go = Kit.Obj("ChooseMenu");
        go.AddComponent<TapRecognizer>().EventMessageName = "OnTapRecognizerTouch";
        go.AddComponent<ScreenRaycaster>();
        go.AddComponent<ChooseMenuUI>();
        var select = Kit.Add<MgrSelect>("MgrSelect");
        var locks = new SpriteRenderer[6];
        var boats = new GameObject[6];
        var chains = new GameObject[6];
        for (int i = 0; i < 6; i++)
        {
            var frame = Kit.Obj("Frame" + (i + 1), null, -6 + i % 3 * 6, i < 3 ? 2.5f : -2.5f);
            Button("Scene" + (i + 1), frame.transform, 0, 0);
            locks[i] = Kit.Sprite("Lock" + (i + 1), frame.transform, 0, -1, -0.5f);
            chains[i] = Kit.Sprite("Chain" + (i + 1), frame.transform, 0, 0, -0.5f).gameObject;
            boats[i] = Kit.Sprite("Boat" + (i + 1), frame.transform).gameObject;
            boats[i].SetActive(false);
        }
        select.sprites = locks;
        select.spritesNeedToHide = new SpriteRenderer[0];
        select.boatNeedToShow = boats;
        select.chains = chains;
    }
}
