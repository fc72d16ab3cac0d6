using UnityEngine;

/// <summary>
/// The scene builders, one per scene, each making the objects, components and field values that
/// the game's scripts need.
/// </summary>
public static partial class Scenes
{
    public static void Register()
    {
        Engine.Scenes["start"] = Start;
        Engine.Scenes["title"] = Title;
        Engine.Scenes["menu"] = Menu;
        Engine.Scenes["choose"] = Choose;
        Engine.Scenes["Scene1"] = Scene1;
        Engine.Scenes["Scene2"] = Scene2;
        Engine.Scenes["Scene3"] = Scene3;
        Engine.Scenes["Scene4"] = Scene4;
        Engine.Scenes["Scene5"] = Scene5;
        Engine.Scenes["Scene6"] = Scene6;
        Engine.Scenes["Basics"] = Basics;
        Engine.Scenes["Sequences"] = Sequences;
    }

    /// <summary>The start movie: its controller, which plays the welcome sound and goes on to the title.</summary>
    static void Start()
    {
        Kit.MainCamera();
        Kit.Add<StartMovieController>("StartMovie");
    }

    /// <summary>The first tween demo: two cubes moving 2 left and 2 up and back, forever.</summary>
    static void Basics()
    {
        Kit.MainCamera();
        var demo = Kit.Add<Basics>("Basics");
        demo.cubeA = Kit.Add<MeshRenderer>("CubeA", null, -2, 0).transform;
        demo.cubeB = Kit.Add<MeshRenderer>("CubeB", null, 2, 0).transform;
    }

    /// <summary>The second tween demo: one cube running a sequence four times, to and fro.</summary>
    static void Sequences()
    {
        Kit.MainCamera();
        Kit.Add<Sequences>("Sequences").target = Kit.Add<MeshRenderer>("Cube").transform;
    }
}
