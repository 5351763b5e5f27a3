// The Unity stand-in: time, logging, resources, prefs, settings, scenes, assets, renderers, sound, particles
// and the camera, written for the game's scripts. Most of these keep plain state.
using System;
using System.Collections.Generic;
using System.IO;
using UnityStandIn;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime => Host.FrameTime;
        /// <summary>
        /// Same as deltaTime here, unlike Unity, whose fixed step is set apart from the frame rate.
        /// </summary>
        public static float fixedDeltaTime => Host.FrameTime;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Host.Log(message?.ToString() ?? "Null", false);
        public static void LogError(object message) => Host.Log("Error: " + message, true);
        public static void LogException(Exception e) => Host.Log("Exception: " + e, true);
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Resources
    {
        public static Object Load(string path) => Host.LoadResource(path);
        /// <summary>
        /// Frees nothing here, unlike Unity.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
    }

    /// <summary>Strings kept in one file (Host.PlayerPrefsFile), written on Save.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> prefs;

        static Dictionary<string, string> Prefs
        {
            get
            {
                if (prefs != null) return prefs;
                prefs = new Dictionary<string, string>();
                if (File.Exists(Host.PlayerPrefsFile))
                    foreach (string line in File.ReadAllLines(Host.PlayerPrefsFile))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) prefs[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
                    }
                return prefs;
            }
        }

        internal static void Reload() => prefs = null;

        public static void SetString(string key, string value) => Prefs[key] = value;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Prefs.TryGetValue(key, out string v) ? v : defaultValue;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void DeleteAll() => Prefs.Clear();

        /// <summary>
        /// The file is written only here, unlike Unity, which also saves prefs when the application
        /// quits.
        /// </summary>
        public static void Save()
        {
            var lines = new List<string>();
            foreach (var pair in Prefs) lines.Add(Uri.EscapeDataString(pair.Key) + "\t" + Uri.EscapeDataString(pair.Value));
            File.WriteAllLines(Host.PlayerPrefsFile, lines);
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        /// <summary>
        /// The fullscreen and preferredRefreshRate arguments are ignored; only the two sizes are
        /// kept.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate = 0)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public enum FogMode { Linear = 1, Exponential, ExponentialSquared }
    public enum ShadowQuality { Disable, HardOnly, All }
    public enum ShadowResolution { Low, Medium, High, VeryHigh }
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public static class RenderSettings
    {
        public static FogMode fogMode = FogMode.Linear;
        public static float fogStartDistance;
        public static float fogEndDistance = 300;
    }

    public static class QualitySettings
    {
        public static ShadowQuality shadows = ShadowQuality.All;
        public static float shadowDistance = 150;
        public static ShadowResolution shadowResolution = ShadowResolution.Medium;
    }

    public struct LayerMask
    {
        static readonly List<string> names = new List<string>
        {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
        };

        /// <summary>Unity's built-in layers; each new name gets the next free user layer.</summary>
        public static int NameToLayer(string layerName)
        {
            // Unity returns -1 for a name not set up in the project, but here a new name gets a
            // layer until all 32 are used.
            int i = names.IndexOf(layerName);
            if (i >= 0) return i;
            if (names.Count >= 32) return -1;
            names.Add(layerName);
            return names.Count - 1;
        }
    }

    public class Mesh : Object
    {
        public Bounds bounds = new Bounds(Vector3.zero, Vector3.one);
        public Mesh() { }
        public Mesh(string name) { this.name = name; }
    }

    public class Material : Object
    {
        public Material(string name) { this.name = name; }
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class TextAsset : Object
    {
        public string text = "";
    }

    public class Renderer : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        [SerializeField] internal Material m_Material;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Material sharedMaterial { get => m_Material; set => m_Material = value; }
        /// <summary>
        /// Gives the shared material, unlike Unity, which hands the renderer its own copy on first
        /// read.
        /// </summary>
        public Material material { get => m_Material; set => m_Material = value; }
        internal virtual string MeshName => "-";
    }

    public class MeshFilter : Component
    {
        [SerializeField] internal Mesh m_Mesh;

        /// <summary>
        /// Both give the same mesh, unlike Unity, where mesh makes an instance of the shared one.
        /// </summary>
        public Mesh mesh { get => m_Mesh; set => m_Mesh = value; }
        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
    }

    public class MeshRenderer : Renderer
    {
        internal override string MeshName => GetComponent<MeshFilter>()?.sharedMesh?.name ?? "-";
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] internal Mesh m_Mesh;

        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }

        /// <summary>The baked mesh gets the source mesh's name and bounds.</summary>
        public void BakeMesh(Mesh mesh)
        {
            // No vertices are written, unlike Unity, which bakes the skinned geometry into the
            // mesh.
            mesh.name = m_Mesh != null ? m_Mesh.name : "";
            if (m_Mesh != null) mesh.bounds = m_Mesh.bounds;
        }

        internal override string MeshName => m_Mesh?.name ?? "-";
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] internal List<Vector3> positions = new List<Vector3>();

        public int positionCount
        {
            get => positions.Count;
            set
            {
                while (positions.Count < value) positions.Add(Vector3.zero);
                if (positions.Count > value) positions.RemoveRange(value, positions.Count - value);
            }
        }

        public int numPositions { get => positionCount; set => positionCount = value; }
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        internal override string MeshName => "line of " + positions.Count;
    }

    public enum ParticleSystemStopAction { None, Disable, Destroy, Callback }

    public class ParticleSystem : Component
    {
        public bool playOnAwake;
        public bool loop = true;
        public float duration = 1;
        public ParticleSystemStopAction stopAction;

        bool woken;
        float playing;

        public bool isPlaying { get; private set; }
        public int emitted { get; private set; }

        public void Play()
        {
            isPlaying = true;
            playing = 0;
        }

        public void Stop() => isPlaying = false;
        /// <summary>
        /// Only counts particles, unlike Unity, which spawns them.
        /// </summary>
        public void Emit(int count) => emitted += count;

        internal override bool Ticks => true;

        /// <summary>Plays on awake; one that does not loop stops after its duration, then acts on its stop action.</summary>
        internal override void EngineTick()
        {
            if (!woken && playOnAwake) Play();
            woken = true;
            if (!isPlaying || loop) return;
            playing += Host.FrameTime;
            if (playing < duration) return;
            Stop();
            // Callback sends no message here, unlike Unity, which calls OnParticleSystemStopped.
            if (stopAction == ParticleSystemStopAction.Destroy) Object.Destroy(gameObject);
            else if (stopAction == ParticleSystemStopAction.Disable) gameObject.SetActive(false);
        }
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }

        /// <summary>
        /// No sound plays, and isPlaying stays true until Stop, unlike Unity, where it turns false
        /// when the clip ends.
        /// </summary>
        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    /// <summary>A screen-space canvas that scales with the screen's width, as a CanvasScaler for 1920 x 1080 does.</summary>
    public class Canvas : Behaviour
    {
        public const float ReferenceWidth = 1920;
        public float scaleFactor => Screen.width / ReferenceWidth;
    }

    public static class RectTransformUtility
    {
        /// <summary>On the screen-space canvas, a screen point is its own place on any rectangle.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect != null ? rect.position.z : 0);
            return true;
        }
    }

    /// <summary>A perspective camera with a vertical field of view over the whole screen.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Host.Objects)
                    if (!go.destroyed && go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent<Camera>() is Camera c && c.enabled) return c;
                return null;
            }
        }

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;

        float TanHalf => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 d = transform.InverseTransformPoint(p);
            if (Mathf.Abs(d.z) < 1e-6f) d.z = 1e-6f;
            return new Vector3(0.5f + d.x / (d.z * TanHalf * aspect) * 0.5f, 0.5f + d.y / (d.z * TanHalf) * 0.5f, d.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z);

        public Ray ViewportPointToRay(Vector3 v)
        {
            Vector3 d = new Vector3((v.x * 2 - 1) * TanHalf * aspect, (v.y * 2 - 1) * TanHalf, 1);
            return new Ray(transform.position, transform.rotation * d);
        }

        public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(ScreenToViewportPoint(p));
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads the scene at the frame's end.</summary>
        public static void LoadScene(string sceneName) => Host.RequestScene(sceneName);
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>Unity's assertions: the scripts only name the namespace.</summary>
    public static class Assert { }
}

namespace UnityEngine.Advertisements
{
    /// <summary>Unity's ads: the scripts only name the namespace.</summary>
    public static class Advertisement { }
}
