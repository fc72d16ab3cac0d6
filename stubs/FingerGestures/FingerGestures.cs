// Stand-in for the FingerGestures touch plug-in: finger 0 follows the touch screen that the host
// feeds through UnityEngine.Input. Recognizers raise their events and, while UseSendMessage is on,
// send their message to their own GameObject. Written from the game's calls.
using System.Collections.Generic;
using UnityEngine;

// A namespace the game only names in a using; a namespace needs a type to exist in the assembly.
namespace HedgehogTeam.EasyTouch { internal static class Namespace { } }

public class Finger
{
    public Vector2 Position, StartPosition;
    public bool IsDown;
    internal float startTime;
    internal bool moved;
}

public static class FingerGestures
{
    static readonly Finger finger = new Finger();
    static Vector2 lastPosition;
    public static readonly List<Finger> Touches = new List<Finger>();

    static FingerGestures()
    {
        Engine.BeforeUpdate += Update;
        Engine.OnReset += () => { finger.IsDown = false; Touches.Clear(); };
    }

    internal static void Hook() { }

    /// <summary>
    /// Every index gives the same single finger in this stub, unlike the plug-in, which keeps a
    /// separate finger for each touch index.
    /// </summary>
    public static Finger GetFinger(int index) => finger;

    /// <summary>What the finger touches: the nearest collider along the camera's ray, 3D before 2D.</summary>
    internal static ScreenRaycastData Pick(Vector2 position)
    {
        var data = new ScreenRaycastData();
        var cam = Camera.main;
        if (cam == null) return data;
        var ray = cam.ScreenPointToRay(position);
        if (Physics.Raycast(ray, out RaycastHit hit)) data.Hit3D = hit;
        else
        {
            var flat = Physics.Cast(ray.origin, ray.direction, float.PositiveInfinity, Physics.DefaultRaycastLayers, true);
            if (flat.Count > 0) data.Hit3D = flat[0];
        }
        return data;
    }

    static void Update()
    {
        bool pressed = Input.GetMouseButtonDown(0), released = Input.GetMouseButtonUp(0);
        Vector2 pos = Input.mousePosition;
        if (pressed)
        {
            finger.IsDown = true;
            finger.StartPosition = lastPosition = pos;
            finger.startTime = Time.time;
            finger.moved = false;
        }
        finger.Position = pos;
        bool moved = finger.IsDown && !pressed && (pos - lastPosition).magnitude > 0.01f;
        if ((pos - finger.StartPosition).magnitude > TapRecognizer.MoveTolerance) finger.moved = true;
        if (released) finger.IsDown = false;
        Touches.Clear();
        if (finger.IsDown) Touches.Add(finger);
        if (!pressed && !released && !moved) return;

        var recognizers = new List<GestureRecognizer>();
        foreach (var go in Engine.objects.ToArray())
            if (go.activeInHierarchy)
                foreach (var r in go.GetComponents<GestureRecognizer>())
                    if (r.enabled) recognizers.Add(r);
        foreach (var r in recognizers)
            if (r && r.enabled && r.gameObject.activeInHierarchy) r.Process(finger, pressed, released, moved);
        lastPosition = pos;
    }
}

public class ScreenRaycastData
{
    public RaycastHit Hit3D;
    public GameObject GameObject => Hit3D.collider ? Hit3D.collider.gameObject : null;
}

public class ScreenRaycaster : MonoBehaviour { }

public class FingerEvent
{
    public Vector2 Position;
    public Finger Finger;
    public ScreenRaycastData Raycast;
    public GameObject Selection => Raycast?.GameObject;
}
public class FingerDownEvent : FingerEvent { }
public class FingerUpEvent : FingerEvent { }

public class Gesture
{
    public Vector2 Position;
    public Finger[] Fingers;
    public ScreenRaycastData Raycast;
    public GameObject Selection => Raycast?.GameObject;
}
public class TapGesture : Gesture { }
public class DragGesture : Gesture { }

public delegate void GestureEventHandler<T>(T gesture);
public delegate void FingerEventHandler<T>(T eventData);

public abstract class GestureRecognizer : MonoBehaviour
{
    public bool UseSendMessage = true;
    public string EventMessageName;
    protected GestureRecognizer() { FingerGestures.Hook(); }
    internal abstract void Process(Finger finger, bool pressed, bool released, bool moved);

    protected void Raise<T>(T data, System.Action<T> handler, string defaultMessage)
    {
        handler?.Invoke(data);
        if (UseSendMessage && this) gameObject.SendMessage(string.IsNullOrEmpty(EventMessageName) ? defaultMessage : EventMessageName, data);
    }

    protected static T Make<T>(Finger f) where T : Gesture, new() =>
        new T { Position = f.Position, Fingers = new[] { f }, Raycast = FingerGestures.Pick(f.Position) };
}

/// <summary>A tap: a press and release within MaxDuration that moved no more than MoveTolerance.</summary>
public class TapRecognizer : GestureRecognizer
{
    public const float MoveTolerance = 20, MaxDuration = 0.5f;
    public event GestureEventHandler<TapGesture> OnGesture;
    internal override void Process(Finger f, bool pressed, bool released, bool moved)
    {
        if (released && !f.moved && Time.time - f.startTime <= MaxDuration)
            Raise(Make<TapGesture>(f), g => OnGesture?.Invoke(g), "OnTap");
    }
}

/// <summary>A drag: every move of the pressed finger.</summary>
public class DragRecognizer : GestureRecognizer
{
    public event GestureEventHandler<DragGesture> OnGesture;
    internal override void Process(Finger f, bool pressed, bool released, bool moved)
    {
        if (moved) Raise(Make<DragGesture>(f), g => OnGesture?.Invoke(g), "OnDrag");
    }
}

public class FingerDownDetector : GestureRecognizer
{
    public event FingerEventHandler<FingerDownEvent> OnFingerDown;
    internal override void Process(Finger f, bool pressed, bool released, bool moved)
    {
        if (pressed)
            Raise(new FingerDownEvent { Position = f.Position, Finger = f, Raycast = FingerGestures.Pick(f.Position) }, e => OnFingerDown?.Invoke(e), "OnFingerDown");
    }
}

public class FingerUpDetector : GestureRecognizer
{
    public event FingerEventHandler<FingerUpEvent> OnFingerUp;
    internal override void Process(Finger f, bool pressed, bool released, bool moved)
    {
        if (released)
            Raise(new FingerUpEvent { Position = f.Position, Finger = f, Raycast = FingerGestures.Pick(f.Position) }, e => OnFingerUp?.Invoke(e), "OnFingerUp");
    }
}
