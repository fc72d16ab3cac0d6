// Stand-in for Unity's visible and audible components: renderers, materials, sprites, the line
// renderer, Animator, ParticleSystem, AudioSource/AudioClip and Camera. They hold their values;
// Animator and AudioSource print what a person would see or hear. Nothing is drawn or played.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object { }
    public class Mesh : Object { public Bounds bounds = new Bounds(Vector3.zero, Vector3.one); }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string n, Color c) => colors[n] = c;
        /// <summary>
        /// A name that was never set gives white in this stub, whereas Unity returns the value the
        /// material's shader holds for that property.
        /// </summary>
        public Color GetColor(string n) => colors.TryGetValue(n, out var c) ? c : Color.white;
        public void SetFloat(string n, float f) => floats[n] = f;
        public float GetFloat(string n) => floats.TryGetValue(n, out var f) ? f : 0;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        Material mat;
        /// <summary>
        /// Reading material returns the assigned material itself, not a per-renderer copy as Unity
        /// makes, so a change made through it reaches every renderer that shares that material.
        /// </summary>
        public Material material { get => mat ?? (mat = new Material()); set => mat = value; }
        public Material sharedMaterial { get => material; set => mat = value; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[2];
        public int positionCount
        {
            get => points.Length;
            set => System.Array.Resize(ref points, value);
        }
        public void SetPosition(int index, Vector3 p) => points[index] = p;
        public void SetPositions(Vector3[] ps) { for (int i = 0; i < ps.Length && i < points.Length; i++) points[i] = ps[i]; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public float speed = 1;
        public string lastTrigger;
        public void SetTrigger(string n) { lastTrigger = n; Engine.Log($"{name}: trigger {n}"); }
        /// <summary>
        /// An empty body in this stub: Unity clears the trigger if it is still set, while here
        /// nothing is stored to clear and lastTrigger keeps its value.
        /// </summary>
        public void ResetTrigger(string n) { }
        public void SetBool(string n, bool v)
        {
            if (GetBool(n) != v) Engine.Log($"{name}: {n} = {(v ? "true" : "false")}");
            bools[n] = v;
        }
        public bool GetBool(string n) => bools.TryGetValue(n, out var v) && v;
    }

    public class ParticleSystem : Component
    {
        float rate = 10;
        public Color startColor = Color.white;
        public float startRotation;
        public bool isPlaying = true;
        public float emissionRate { get => rate; set => rate = value; }
        public EmissionModule emission => new EmissionModule(this);
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        /// <summary>A view on the system: setting rateOverTime, even on a boxed copy, writes through.</summary>
        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem s) { system = s; }
            /// <summary>
            /// Emission always reports enabled in this stub and the setter is ignored, while in
            /// Unity setting it to false stops the system from emitting.
            /// </summary>
            public bool enabled { get => true; set { } }
            public MinMaxCurve rateOverTime
            {
                get => new MinMaxCurve(system.rate);
                set => system.rate = value.constant;
            }
        }

        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float f) => new MinMaxCurve(f);
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1, pitch = 1;
        double startTime = double.MaxValue;
        bool playing;

        public bool isPlaying => playing && (loop || clip == null ||
            Engine.time < startTime + clip.length / System.Math.Max(0.01f, System.Math.Abs(pitch)));

        public void Play() => PlayDelayed(0);
        public void PlayDelayed(float delay)
        {
            playing = true;
            startTime = Engine.time + delay;
            Engine.Log($"♪ {clip?.name}" + (loop ? " (loop)" : "") + (delay > 0 ? $" in {delay:0.###} s" : ""));
        }
        public void Stop()
        {
            if (isPlaying) Engine.Log($"♪ {clip?.name} stops");
            playing = false;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60, orthographicSize = 5, nearClipPlane = 0.3f;
        public bool orthographic;
        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main
        {
            get
            {
                foreach (var go in Engine.objects)
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        var c = go.GetComponent<Camera>();
                        if (c != null && c.enabled) return c;
                    }
                return null;
            }
        }

        float HalfHeight(float depth) => orthographic ? orthographicSize : depth * Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = HalfHeight(v.z);
            if (h == 0) return new Vector3(Screen.width / 2f, Screen.height / 2f, v.z);
            return new Vector3((v.x / (h * aspect) + 1) / 2 * Screen.width, (v.y / h + 1) / 2 * Screen.height, v.z);
        }

        /// <summary>z of the screen point is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            float h = HalfHeight(s.z);
            var v = new Vector3((s.x / Screen.width * 2 - 1) * h * aspect, (s.y / Screen.height * 2 - 1) * h, s.z);
            return transform.position + transform.rotation * v;
        }

        public Ray ScreenPointToRay(Vector3 s)
        {
            if (orthographic)
                return new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, 0)), transform.forward);
            return new Ray(transform.position, ScreenToWorldPoint(new Vector3(s.x, s.y, 1)) - transform.position);
        }
    }

}
