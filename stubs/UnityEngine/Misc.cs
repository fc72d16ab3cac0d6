// Stand-in for Unity's Time, Screen, Application, Debug, Input, LayerMask and SceneManager.
// Unity cannot run here; the host (player/) feeds Input.
using System;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>Game time; inside FixedUpdate, the time of the physics step.</summary>
        public static float time => (float)Engine.time;
        public static float deltaTime => Engine.inFixed ? fixedDeltaTime : (float)Engine.FrameTime;
        public static float fixedDeltaTime => (float)Engine.FixedTime;
        public static int frameCount => (int)Engine.frame;
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed, writable fields in this stub, while Unity's are read-only properties
        /// that report the actual display size.
        /// </summary>
        public static int width = 1920, height = 1080;
    }

    public enum SystemLanguage { Chinese, ChineseSimplified, ChineseTraditional, English, Unknown }

    public static class Application
    {
        /// <summary>
        /// Always English unless code assigns it, while Unity reports the operating system's
        /// language.
        /// </summary>
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static int targetFrameRate = -1;
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Log(message?.ToString() ?? "Null");
    }

    /// <summary>Mouse button 0 follows finger 0, which the host presses, moves and lifts.</summary>
    public static class Input
    {
        static bool down, pressedThisFrame, releasedThisFrame;
        static Vector3 position;

        static Input()
        {
            Engine.EndOfFrame += () => { pressedThisFrame = releasedThisFrame = false; };
            Engine.OnReset += () => { down = pressedThisFrame = releasedThisFrame = false; position = Vector3.zero; };
        }

        public static Vector3 mousePosition => position;
        /// <summary>
        /// Only button 0 is ever reported, so right and middle buttons always read as up, unlike
        /// Unity, which tracks them.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && down;
        public static bool GetMouseButtonDown(int button) => button == 0 && pressedThisFrame;
        public static bool GetMouseButtonUp(int button) => button == 0 && releasedThisFrame;

        // The host's side: the touch screen.
        public static void Press(Vector2 screenPoint) { down = pressedThisFrame = true; position = screenPoint; }
        public static void Move(Vector2 screenPoint) { position = screenPoint; }
        public static void Release() { if (down) releasedThisFrame = true; down = false; }
    }

    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Interactive" };
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        public static int NameToLayer(string name) => Array.IndexOf(names, name);
        public static string LayerToName(int layer) => layer >= 0 && layer < names.Length ? names[layer] : "";
        public static int GetMask(params string[] layers)
        {
            int mask = 0;
            foreach (var n in layers) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public class AsyncOperation : YieldInstruction
    {
        public bool allowSceneActivation = true;
    }

    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        /// <summary>The scene's builder runs at the end of the frame, after the old scene is unloaded.</summary>
        public static void LoadScene(string sceneName) => Engine.RequestLoad(sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Engine.RequestLoad(sceneName);
            return new AsyncOperation();
        }
        public static Scene GetActiveScene() => new Scene { name = Engine.SceneName };
    }
}

namespace UnityEngine.UI { internal static class Namespace { } }
