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
    }

    /// <summary>The start movie: its controller, which plays the welcome sound and goes on to the title.</summary>
    static void Start()
    {
        Kit.MainCamera();
        Kit.Add<StartMovieController>("StartMovie");
    }
}
