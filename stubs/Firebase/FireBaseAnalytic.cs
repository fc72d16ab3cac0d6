// Stand-in for the analytics service: prints the event instead of sending it.
using UnityEngine;

public static class FireBaseAnalytic
{
    public static void LogEvent(string name) => Engine.Log("analytics: " + name);
}
