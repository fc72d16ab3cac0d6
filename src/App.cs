using UnityEngine;

/// <summary>
/// Static access to the game's managers. Each one is made on first use and kept across scene
/// loads.
/// </summary>
public static class App
{
    static MgrAudio audio;
    static MgrLevel level;
    static MgrUnlock unlock;

    public static MyTools MgrTool => MyTools.Tools;
    public static MgrAudio MgrAudio => Get(ref audio);
    public static MgrLevel MgrLevel => Get(ref level);
    public static MgrUnlock MgrUnlock => Get(ref unlock);

    static T Get<T>(ref T manager) where T : MonoBehaviour
    {
        if (!manager)
        {
            GameObject obj = new GameObject(typeof(T).Name);
            Object.DontDestroyOnLoad(obj);
            manager = obj.AddComponent<T>();
        }
        return manager;
    }
}
