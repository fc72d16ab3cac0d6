// Stand-in for the Unity player loop: messages by name, the lifecycle, frames of 1/60 s with
// physics steps of 0.02 s, coroutines, Invoke, Destroy, Instantiate and scene loading. The host
// (player/) drives it; Unity itself cannot run here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Each frame advances time by exactly 1/60 s in this stub, while Unity measures each
        /// frame's real duration; 0.02 s matches Unity's default fixed step, so 50 physics steps
        /// fall in every 60 frames.
        /// </summary>
        public const double FrameTime = 1.0 / 60, FixedTime = 0.02;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        static readonly List<Component> pendingAwake = new List<Component>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static bool loading;
        static string pendingScene;
        internal static long frame, fixedSteps;
        internal static double time;
        internal static bool inFixed;

        /// <summary>Scene builders by scene name, registered by the host.</summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        /// <summary>Every line printed so far; also written to Output.</summary>
        public static readonly List<string> Lines = new List<string>();
        public static Action<string> Output = Console.WriteLine;
        public static string SceneName { get; private set; }

        /// <summary>Hooks of the other stand-ins: input before Update, tweens after it.</summary>
        public static event Action BeforeUpdate, AfterUpdate, EndOfFrame, OnReset;

        /// <summary>The scene object of that name, active or not.</summary>
        public static GameObject FindAny(string name) => objects.FirstOrDefault(g => g.name == name);

        public static void Log(string line)
        {
            line = $"[{time:F2}] {line}";
            Lines.Add(line);
            Output?.Invoke(line);
        }

        internal class Invocation
        {
            public MonoBehaviour owner; public string name; public double due; public float repeat; public bool cancelled;
            public Invocation(MonoBehaviour owner, string name, float delay, float repeat)
            { this.owner = owner; this.name = name; due = time + delay; this.repeat = repeat; }
        }

        public static void Reset()
        {
            foreach (var go in objects)
            {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); pendingAwake.Clear(); Lines.Clear();
            Physics.contacts.Clear();
            // Random restarts from the same seed after every reset, so repeated runs draw the same
            // numbers, unlike Unity, which seeds it differently at each launch.
            Random.InitState(1);
            frame = fixedSteps = 0; time = 0; pendingScene = null; SceneName = null; loading = false;
            OnReset?.Invoke();
        }

        // ---------- messages ----------

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name, args), out var found)) return found;
            MethodInfo result = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && result == null; t = t.BaseType)
            {
                var ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name).ToArray();
                result = ms.FirstOrDefault(m => m.GetParameters().Length == args)
                    ?? (args == 1 ? ms.FirstOrDefault(m => m.GetParameters().Length == 0) : null);
            }
            return methods[(type, name, args)] = result;
        }

        /// <summary>Calls a message by name, as Unity does: private ones too, and a thrown exception is printed.</summary>
        public static object Call(MonoBehaviour mb, string name, object arg = null)
        {
            var m = FindMethod(mb.GetType(), name, arg == null ? 0 : 1);
            if (m == null) return null;
            try { return m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { LogException(e.InnerException, mb, name); }
            return null;
        }

        static void LogException(Exception e, MonoBehaviour mb, string where) =>
            Log($"{e.GetType().Name}: {e.Message} ({mb?.GetType().Name}.{where}) {e.StackTrace?.Split('\n').FirstOrDefault()?.Trim()}");

        // ---------- lifecycle ----------

        internal static void Added(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            if (loading) pendingAwake.Add(c);
            else if (c.gameObject.activeInHierarchy) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (mb.awoken || mb.destroyed) return;
            mb.awoken = true;
            Call(mb, "Awake");
            if (mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
        }

        internal static List<(MonoBehaviour mb, bool active)> Snapshot(GameObject go) =>
            go.GetComponentsInChildren<MonoBehaviour>(true).Select(m => (m, m.gameObject.activeInHierarchy)).ToList();

        internal static void ApplyActivation(List<(MonoBehaviour mb, bool active)> before)
        {
            if (loading) return;
            foreach (var (mb, was) in before)
            {
                bool now = mb.gameObject.activeInHierarchy;
                if (!was && now)
                {
                    if (!mb.awoken) Wake(mb);
                    else if (mb.enabled) Call(mb, "OnEnable");
                }
                else if (was && !now && mb.awoken)
                {
                    if (mb.enabled) Call(mb, "OnDisable");
                    coroutines.ForEach(c => { if (c.owner == mb) c.finished = true; });
                }
            }
        }

        static IEnumerable<MonoBehaviour> Running()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (var c in go.components.ToArray())
                        if (c is MonoBehaviour mb && mb.enabled && mb.awoken && !mb.destroyed) list.Add(mb);
            return list;
        }

        static void RunStarts()
        {
            foreach (var mb in Running())
                if (!mb.started && mb.enabled && mb.gameObject.activeInHierarchy && !mb.destroyed)
                {
                    mb.started = true;
                    if (Call(mb, "Start") is IEnumerator routine) StartCoroutine(mb, routine, "Start");
                }
        }

        static void Phase(string message)
        {
            foreach (var mb in Running())
                if (mb.started && mb.enabled && mb.gameObject.activeInHierarchy && FindMethod(mb.GetType(), message, 0) != null)
                    Call(mb, message);
        }

        // ---------- coroutines ----------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Log($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine, methodName = name };
            coroutines.Add(co);
            Resume(co);
            return co;
        }

        static void Resume(Coroutine co)
        {
            if (co.finished || !co.owner) { co.finished = true; return; }
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { LogException(e, co.owner, co.methodName ?? "coroutine"); more = false; }
            if (!more) { co.finished = true; return; }
            switch (co.routine.Current)
            {
                case WaitForSeconds w: co.wait = Coroutine.Wait.Seconds; co.until = time + w.seconds; break;
                case WaitForFixedUpdate _: co.wait = Coroutine.Wait.Fixed; co.frame = fixedSteps; break;
                case WaitForEndOfFrame _: co.wait = Coroutine.Wait.EndOfFrame; break;
                case Coroutine other: co.wait = Coroutine.Wait.Other; co.other = other; break;
                case IEnumerator nested: co.wait = Coroutine.Wait.Other; co.other = StartCoroutine(co.owner, nested, null); break;
                default: co.wait = Coroutine.Wait.Frame; co.frame = frame; break;
            }
        }

        static void ResumeWhere(Func<Coroutine, bool> ready)
        {
            foreach (var co in coroutines.ToArray())
                if (!co.finished && ready(co)) Resume(co);
            coroutines.RemoveAll(c => c.finished);
        }

        // ---------- the frame ----------

        /// <summary>Runs one frame of 1/60 s, with the physics steps that fall in it.</summary>
        public static void Frame()
        {
            frame++;
            time = frame * FrameTime;
            RunStarts();
            while ((fixedSteps + 1) * FixedTime <= frame * FrameTime + 1e-9)
            {
                fixedSteps++;
                time = fixedSteps * FixedTime;
                inFixed = true;
                Phase("FixedUpdate");
                Physics.Step();
                ResumeWhere(c => c.wait == Coroutine.Wait.Fixed && c.frame < fixedSteps);
                inFixed = false;
            }
            time = frame * FrameTime;
            BeforeUpdate?.Invoke();
            RunStarts();
            Phase("Update");
            ResumeWhere(c => (c.wait == Coroutine.Wait.Frame && c.frame < frame) ||
                             (c.wait == Coroutine.Wait.Seconds && c.until <= time + 1e-9) ||
                             (c.wait == Coroutine.Wait.Other && (c.other == null || c.other.finished)));
            RunInvokes();
            AfterUpdate?.Invoke();
            Phase("LateUpdate");
            ResumeWhere(c => c.wait == Coroutine.Wait.EndOfFrame);
            EndOfFrame?.Invoke();
            RunDestroys();
            if (pendingScene != null) { string s = pendingScene; pendingScene = null; LoadNow(s); }
        }

        public static void Run(float seconds)
        {
            long end = frame + (long)Math.Round(seconds / FrameTime);
            while (frame < end) Frame();
        }

        static void RunInvokes()
        {
            foreach (var inv in invokes.ToArray())
            {
                if (inv.cancelled || !inv.owner) { inv.cancelled = true; continue; }
                if (inv.due > time + 1e-9) continue;
                if (inv.repeat > 0) inv.due += inv.repeat; else inv.cancelled = true;
                Call(inv.owner, inv.name);
            }
            invokes.RemoveAll(i => i.cancelled);
        }

        static void RunDestroys()
        {
            var due = destroyQueue.Where(d => d.time <= time + 1e-6).ToList();
            destroyQueue.RemoveAll(d => d.time <= time + 1e-6);
            foreach (var (obj, _) in due) DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            // A Transform passed on its own skips both branches below and is only marked destroyed
            // while its object stays in the scene, whereas Unity refuses to destroy a Transform
            // and logs an error.
            if (obj is GameObject go)
            {
                var all = go.GetComponentsInChildren<Component>(true);
                foreach (var mb in all.OfType<MonoBehaviour>())
                    if (mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnDisable");
                foreach (var mb in all.OfType<MonoBehaviour>())
                    if (mb.awoken) Call(mb, "OnDestroy");
                foreach (var t in go.GetComponentsInChildren<Transform>(true))
                {
                    t.gameObject.destroyed = true;
                    objects.Remove(t.gameObject);
                }
                foreach (var c in all) c.destroyed = true;
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb && mb.awoken)
                {
                    if (mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnDisable");
                    Call(mb, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        // ---------- scenes ----------

        internal static void RequestLoad(string name) => pendingScene = name;

        /// <summary>Unloads the scene (all but DontDestroyOnLoad objects) and builds the named one.</summary>
        public static void LoadNow(string name)
        {
            if (!Scenes.TryGetValue(name, out var build)) { Log($"Scene '{name}' couldn't be loaded"); return; }
            foreach (var go in objects.ToArray())
                if (go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
            SceneName = name;
            Log($"scene {name} loaded");
            loading = true;
            try { build(); }
            finally { loading = false; }
            var pending = pendingAwake.ToList();
            pendingAwake.Clear();
            foreach (var c in pending)
                if (c is MonoBehaviour mb && mb.gameObject.activeInHierarchy) Wake(mb);
        }

        /// <summary>Turns an object that a scene builder made into a prefab: kept out of the scene.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            foreach (var t in go.GetComponentsInChildren<Transform>(true)) objects.Remove(t.gameObject);
            pendingAwake.RemoveAll(c => c.gameObject.transform.root == go.transform);
            go.isAsset = true;
            return go;
        }

        // ---------- Instantiate ----------

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(source, map, true);
            copy.isAsset = false;
            if (parent != null) copy.transform.SetParent(parent, position.HasValue);
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            // Every instance field of the component's own classes is copied, private ones too,
            // except readonly and delegate fields; Unity's Instantiate copies only serialized
            // fields, so a private unserialized value starts at its default there but is carried
            // over here.
            foreach (var pair in map)
                if (pair.Key is Component && !(pair.Key is Transform))
                    foreach (var f in Fields(pair.Key.GetType()))
                        f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
            foreach (var mb in copy.GetComponentsInChildren<MonoBehaviour>(true))
                if (mb.gameObject.activeInHierarchy && !loading) Wake(mb);
                else if (loading) pendingAwake.Add(mb);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map, bool root)
        {
            var go = new GameObject(root ? source.name + "(Clone)" : source.name)
            { layer = source.layer, tag = source.tag, activeSelfValue = source.activeSelfValue };
            map[source] = go;
            Transform st = source.transform, t = go.transform;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            map[st] = t;
            foreach (var c in source.components.Skip(1))
            {
                var nc = (Component)Activator.CreateInstance(c.GetType());
                nc.gameObjectRef = go;
                go.components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in st.children.ToArray())
                CopyTree(child.gameObject, map, false).transform.SetParent(t, false);
            return go;
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsInitOnly) yield return f;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out var mapped)) return mapped;
            // Only single references and arrays of Objects are redirected to their copies; a List
            // of Objects keeps pointing at the originals in this stub, whereas Unity remaps
            // references inside serialized lists as well.
            if (value is Array arr && typeof(Object).IsAssignableFrom(arr.GetType().GetElementType()))
            {
                var copy = (Array)arr.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            return value;
        }
    }
}
