using UnityEngine;

/// <summary>
/// Small helpers for the scene builders: what the Unity editor would have placed in a scene.
/// Art is absent: sprites are blank placeholders.
/// </summary>
public static class Kit
{
    public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    public static T Add<T>(string name, Transform parent = null, float x = 0, float y = 0, float z = 0) where T : Component =>
        Obj(name, parent, x, y, z).AddComponent<T>();

    /// <summary>An object with a blank sprite.</summary>
    public static SpriteRenderer Sprite(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        var r = Add<SpriteRenderer>(name, parent, x, y, z);
        r.sprite = new Sprite { name = name };
        return r;
    }

    public static Camera MainCamera(float x = 0, float y = 0, float z = -10, bool orthographic = false)
    {
        var cam = Add<Camera>("Main Camera", null, x, y, z);
        cam.tag = "MainCamera";
        cam.orthographic = orthographic;
        return cam;
    }

    public static BoxCollider Box(GameObject go, float w = 1, float h = 1, float d = 1, bool trigger = false)
    {
        var c = go.AddComponent<BoxCollider>();
        c.size = new Vector3(w, h, d);
        c.isTrigger = trigger;
        return c;
    }

    /// <summary>A trigger box that a passing boat enters; taps go through it.</summary>
    public static TriggerController Trigger(string name, Transform parent, float x, float y = 0, bool once = false)
    {
        var go = Obj(name, parent, x, y);
        go.layer = LayerMask.NameToLayer("Ignore Raycast");
        Box(go, 1, 20, 10, true);
        var t = go.AddComponent<TriggerController>();
        t.onlyActiveOne = once;
        return t;
    }

    public static GameObject Prefab(GameObject go) => Engine.MakePrefab(go);
}
