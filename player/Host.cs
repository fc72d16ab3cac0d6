using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The host's part: starts a scene and feeds the touch screen, as the player's commands and the
/// tests do.
/// </summary>
public static class Host
{
    /// <summary>Resets the engine, registers the scene builders and loads the scene.</summary>
    public static void Start(string scene)
    {
        Engine.Reset();
        Scenes.Register();
        Engine.LoadNow(scene);
    }

    public static void Wait(float seconds) => Engine.Run(seconds);

    public static void Down(Vector2 point) { Input.Press(point); Engine.Frame(); }
    public static void Move(Vector2 point) { Input.Move(point); Engine.Frame(); }
    public static void Up() { Input.Release(); Engine.Frame(); }
    public static void Tap(Vector2 point) { Down(point); Up(); }

    /// <summary>The screen point of the active object of that name, seen through Camera.main.</summary>
    public static Vector2 PointOf(string name)
    {
        var go = GameObject.Find(name) ?? throw new ArgumentException($"no active object named {name}");
        return Camera.main.WorldToScreenPoint(go.transform.position);
    }

    public static string Describe(string name)
    {
        var go = Engine.FindAny(name);
        return go == null ? $"{name}: not found" : $"{name}: {go.transform.position} {(go.activeInHierarchy ? "active" : "inactive")}";
    }

    /// <summary>Runs one command line of the player's language.</summary>
    public static void Execute(string line)
    {
        string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return;
        string rest = string.Join(" ", words.Skip(1));
        Vector2 Point() => words.Length == 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
            && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float y) ? new Vector2(x, y) : PointOf(rest);
        switch (words[0])
        {
            case "wait": Wait(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
            case "down": Down(Point()); break;
            case "move": Move(Point()); break;
            case "up": Up(); break;
            case "tap": Tap(Point()); break;
            case "print": Engine.Log(Describe(rest)); break;
            default: throw new ArgumentException($"unknown command: {line}");
        }
    }
}
