// The Unity stand-in's host: it keeps the scene's objects, registers scenes and Resources assets, runs the
// frames, carries out the typed touch commands and prints what the screen shows as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace UnityStandIn
{
    public static class Host
    {
        /// <summary>
        /// Each frame lasts exactly this long, and Step sets Time.time from the frame count. In
        /// Unity, frame length follows real time, and FixedUpdate may run zero, one or several
        /// times in a frame. Here FixedUpdate and the physics step run exactly once per frame, so a
        /// scene plays out the same way on every run.
        /// </summary>
        public const float FrameTime = 0.02f;

        /// <summary>Where PlayerPrefs keeps its strings; tests point it at a file of their own.</summary>
        public static string PlayerPrefsFile = "PlayerPrefs.txt";

        /// <summary>Where Debug.Log, the screen and the command replies go.</summary>
        public static TextWriter Out = Console.Out;

        /// <summary>How many exceptions and errors the game has logged.</summary>
        public static int Errors { get; private set; }

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<GameObject> Roots = new List<GameObject>();
        internal static readonly List<Collider> Colliders = new List<Collider>();
        internal static readonly List<Rigidbody> Bodies = new List<Rigidbody>();
        internal static bool Building;

        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Component> ticking = new List<Component>();
        static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly Dictionary<GameObject, Vector2> drags = new Dictionary<GameObject, Vector2>();
        static string pendingScene;
        static int frame;

        /// <summary>Starts over: no objects, time 0, the random generator reseeded, the prefs read again.</summary>
        public static void Reset()
        {
            ClearScene();
            scenes.Clear();
            resources.Clear();
            frame = 0;
            Time.time = 0;
            Time.frameCount = 0;
            Errors = 0;
            UnityEngine.Random.InitState(UnityEngine.Random.Seed);
            Screen.SetResolution(1920, 1080, true);
            PlayerPrefs.Reload();
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>An asset that Resources.Load returns; a GameObject asset leaves the scene, as a prefab does.</summary>
        public static void RegisterResource(string path, Object asset)
        {
            resources[path] = asset;
            if (!(asset is GameObject go)) return;
            Roots.Remove(go);
            foreach (Transform t in go.GetComponentsInChildren<Transform>(true)) Objects.Remove(t.gameObject);
        }

        internal static Object LoadResource(string path) => resources.TryGetValue(path, out Object o) ? o : null;
        internal static void RequestScene(string name) => pendingScene = name;

        /// <summary>Destroys every object and builds the scene; Awake runs once the builder has returned.</summary>
        public static void LoadScene(string name)
        {
            ClearScene();
            if (!scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' is not registered");
                return;
            }
            Building = true;
            try { build(); }
            finally { Building = false; }
            foreach (GameObject root in Roots.ToArray()) Wake(root);
        }

        /// <summary>Destroys every object and forgets what was pending for them.</summary>
        static void ClearScene()
        {
            pendingScene = null;
            foreach (GameObject root in Roots.ToArray()) DestroyNow(root);
            destroys.Clear();
            drags.Clear();
            Compact();
        }

        internal static void AddObject(GameObject go)
        {
            Objects.Add(go);
            Roots.Add(go);
        }

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                mb.messages = Messages.Of(mb.GetType());
                behaviours.Add(mb);
            }
            if (c.Ticks) ticking.Add(c);
            if (c is Collider col) Colliders.Add(col);
            if (c is Rigidbody rb) Bodies.Add(rb);
        }

        internal static void Wake(GameObject go)
        {
            if (Building || go.destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.awakened && !mb.destroyed && go.activeInHierarchy) Awake(mb);
            foreach (Transform child in go.transform.children.ToArray()) Wake(child.gameObject);
        }

        internal static void Awake(MonoBehaviour mb)
        {
            mb.awakened = true;
            Messages.Call(mb.messages.Awake, mb);
        }

        internal static void Deactivated(GameObject go)
        {
            foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true)) mb.StopAllCoroutines();
            foreach (Animator a in go.GetComponentsInChildren<Animator>(true)) a.Rewind();
        }

        /// <summary>Calls the named method that takes the argument on each script of the object.</summary>
        internal static void SendMessage(GameObject go, string message, object arg)
        {
            if (go == null) return;
            // Scripts are skipped only when they have not yet awoken or are destroyed, so a script
            // on an inactive object that has already awoken still gets the message. Unity does not
            // send messages to inactive objects.
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.awakened && !mb.destroyed)
                    Messages.Call(Messages.Find(mb.GetType(), message, arg.GetType()), mb, arg);
        }

        /// <summary>An animation event: the method of that name on each script of the object, given the int if it takes one.</summary>
        internal static void AnimationEvent(GameObject go, string function, int intParameter)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed || !mb.isActiveAndEnabled) continue;
                var withInt = Messages.Find(mb.GetType(), function, typeof(int));
                if (withInt != null) Messages.Call(withInt, mb, intParameter);
                else Messages.Call(Messages.Find(mb.GetType(), function), mb);
            }
        }

        internal static void ScheduleDestroy(Object obj, float t) => destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                var all = go.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToList();
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray())
                        if (c is MonoBehaviour mb && mb.awakened && !mb.destroyed) Messages.Call(mb.messages.OnDestroy, mb);
                if (go.destroyed) return;
                Transform parent = go.transform.m_Parent;
                if (parent != null) parent.children.Remove(go.transform);
                else Roots.Remove(go);
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components)
                    {
                        c.destroyed = true;
                        if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                    }
                    g.destroyed = true;
                }
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb && mb.awakened) Messages.Call(mb.messages.OnDestroy, mb);
                c.destroyed = true;
                if (c is MonoBehaviour m) m.StopAllCoroutines();
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void Compact()
        {
            Objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(o => o.destroyed);
            ticking.RemoveAll(o => o.destroyed);
            Colliders.RemoveAll(o => o.destroyed);
            Bodies.RemoveAll(o => o.destroyed);
        }

        static bool Running(MonoBehaviour mb) => !mb.destroyed && mb.m_Enabled && mb.gameObject.activeInHierarchy;

        /// <summary>One frame: FixedUpdate, physics, Update (Start first), coroutines, engine parts, LateUpdate, destroys.</summary>
        public static void Step()
        {
            MonoBehaviour[] all = behaviours.ToArray();
            foreach (MonoBehaviour mb in all)
                if (mb.started && Running(mb)) Messages.Call(mb.messages.FixedUpdate, mb);
            Physics.Step(FrameTime);
            all = behaviours.ToArray();
            foreach (MonoBehaviour mb in all)
                if (mb.awakened && !mb.started && Running(mb))
                {
                    mb.started = true;
                    Messages.Call(mb.messages.Start, mb);
                }
            foreach (MonoBehaviour mb in all)
                if (mb.started && Running(mb)) Messages.Call(mb.messages.Update, mb);
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.destroyed || !mb.gameObject.activeInHierarchy) continue;
                foreach (Coroutine c in mb.coroutines.ToArray())
                    if (c.Ready) c.Advance();
            }
            foreach (Component c in ticking.ToArray())
                if (!c.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled)) c.EngineTick();
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && Running(mb)) Messages.Call(mb.messages.LateUpdate, mb);
            var due = destroys.Where(d => d.Value <= Time.time + 1e-4f).ToList();
            destroys.RemoveAll(d => d.Value <= Time.time + 1e-4f);
            foreach (var d in due) DestroyNow(d.Key);
            Compact();
            frame++;
            Time.frameCount = frame;
            Time.time = frame * FrameTime;
            if (pendingScene != null) LoadScene(pendingScene);
        }

        public static void Wait(float seconds)
        {
            int frames = Mathf.RoundToInt(seconds / FrameTime);
            for (int i = 0; i < frames; i++) Step();
        }

        internal static void Log(string line, bool error)
        {
            if (error) Errors++;
            Out.WriteLine(line);
        }

        /// <summary>Carries out the commands read from input, one a line, until it ends.</summary>
        public static void Run(TextReader input)
        {
            string line;
            while ((line = input.ReadLine()) != null) Execute(line);
            Out.Flush();
        }

        public static void Execute(string line)
        {
            string[] p = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (p.Length == 0) return;
            try
            {
                switch (p[0])
                {
                    case "wait": Wait(float.Parse(p[1], CultureInfo.InvariantCulture)); return;
                    case "screen": Out.Write(ScreenText()); return;
                    case "down": Touch(p[1], (go, d) => Send<IPointerDownHandler>(go, h => h.OnPointerDown(d))); return;
                    case "up": Touch(p[1], (go, d) => Send<IPointerUpHandler>(go, h => h.OnPointerUp(d))); return;
                    case "click":
                        Touch(p[1], (go, d) =>
                        {
                            Send<IPointerDownHandler>(go, h => h.OnPointerDown(d));
                            Send<IPointerUpHandler>(go, h => h.OnPointerUp(d));
                            Send<IPointerClickHandler>(go, h => h.OnPointerClick(d));
                        });
                        return;
                    case "drag":
                        Drag(p[1], float.Parse(p[2], CultureInfo.InvariantCulture), float.Parse(p[3], CultureInfo.InvariantCulture));
                        return;
                    case "drop": Drop(p[1]); return;
                }
                Out.WriteLine("unknown command: " + line.Trim());
            }
            catch (IndexOutOfRangeException) { Out.WriteLine("missing argument: " + line.Trim()); }
            catch (FormatException) { Out.WriteLine("not a number: " + line.Trim()); }
        }

        /// <summary>The active object of that name (or #id), in hierarchy order; on a clash, the one on the screen's UI.</summary>
        public static GameObject Find(string name)
        {
            return InHierarchyOrder().FirstOrDefault(go => go.transform is RectTransform && Named(go, name))
                ?? InHierarchyOrder().FirstOrDefault(go => Named(go, name));
        }

        /// <summary>Whether NAME, a name or #id, names the object.</summary>
        static bool Named(GameObject go, string name) => name.StartsWith("#") ? "#" + go.id == name : go.name == name;

        static IEnumerable<GameObject> InHierarchyOrder()
        {
            var stack = new Stack<Transform>();
            for (int i = Roots.Count - 1; i >= 0; i--) stack.Push(Roots[i].transform);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                if (t.destroyed || !t.gameObject.m_ActiveSelf) continue;
                yield return t.gameObject;
                for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
            }
        }

        static GameObject Target(string name)
        {
            GameObject go = Find(name);
            if (go == null) Out.WriteLine("no active object matches " + name);
            return go;
        }

        static void Touch(string name, Action<GameObject, PointerEventData> act)
        {
            GameObject go = Target(name);
            if (go == null) return;
            var data = new PointerEventData(null) { position = go.transform.position, pointerEnter = go };
            act(go, data);
        }

        static void Drag(string name, float dx, float dy)
        {
            GameObject go = Target(name);
            if (go == null) return;
            bool held = drags.TryGetValue(go, out Vector2 start);
            if (!held) start = go.transform.position;
            var data = new PointerEventData(null) { position = start, pointerEnter = go, pointerDrag = go };
            if (!held)
            {
                drags[go] = start;
                Send<IBeginDragHandler>(go, h => h.OnBeginDrag(data));
            }
            data.delta = new Vector2(dx, dy);
            data.position = start + data.delta;
            Send<IDragHandler>(go, h => h.OnDrag(data));
        }

        static void Drop(string name)
        {
            GameObject go = Find(name) ?? drags.Keys.FirstOrDefault(g => !g.destroyed && Named(g, name));
            if (go == null || !drags.TryGetValue(go, out Vector2 start))
            {
                Out.WriteLine("no finger on " + name);
                return;
            }
            drags.Remove(go);
            var data = new PointerEventData(null) { position = start, pointerEnter = go, pointerDrag = go };
            Send<IEndDragHandler>(go, h => h.OnEndDrag(data));
        }

        /// <summary>Sends a pointer event to the first object, from the target up, that handles it.</summary>
        static void Send<T>(GameObject go, Action<T> act) where T : IEventSystemHandler
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                if (ExecuteEvents.Execute<T>(t.gameObject, null, (h, data) => act(h))) return;
        }

        static string F(float f, int digits) => f.ToString("F" + digits, CultureInfo.InvariantCulture);

        /// <summary>What the screen shows: the camera, then each active text, touchable image and rendered object.</summary>
        public static string ScreenText()
        {
            var sb = new StringBuilder();
            Camera cam = Camera.main;
            if (cam == null) sb.AppendLine("camera none");
            else
            {
                Vector3 p = cam.transform.position, r = cam.transform.eulerAngles;
                sb.AppendLine("camera (" + F(p.x, 1) + ", " + F(p.y, 1) + ", " + F(p.z, 1) + ") rotation (" + F(r.x, 0) + ", " + F(r.y, 0) + ", " + F(r.z, 0) + ") fov " + F(cam.fieldOfView, 1));
            }
            foreach (GameObject go in InHierarchyOrder())
            {
                if (!go.activeInHierarchy) continue;
                Vector3 p = go.transform.position;
                string screenPos = "(" + F(p.x, 0) + ", " + F(p.y, 0) + ")";
                Text text = go.GetComponent<Text>();
                if (text != null && text.enabled)
                    sb.AppendLine("text " + go.name + " #" + go.id + " " + screenPos + " " + (text.text ?? "").Replace("\n", " / "));
                Image image = go.GetComponent<Image>();
                if (image != null && image.enabled && image.TakesTouches)
                {
                    Toggle toggle = go.GetComponent<Toggle>();
                    sb.AppendLine("image " + go.name + " #" + go.id + " " + screenPos + (toggle != null ? toggle.isOn ? " on" : " off" : ""));
                }
                else if (image != null && image.enabled && image.color.a > 0)
                {
                    Vector2 size = image.rectTransform.size * go.transform.ChildScale;
                    sb.AppendLine("image " + go.name + " #" + go.id + " " + screenPos + " size " + F(size.x, 0) + "x" + F(size.y, 0));
                }
                Renderer renderer = go.GetComponents<Renderer>().FirstOrDefault(x => x.enabled);
                if (renderer != null && !(go.transform is RectTransform))
                    sb.AppendLine("object " + go.name + " #" + go.id + " (" + F(p.x, 1) + ", " + F(p.y, 1) + ", " + F(p.z, 1) + ") "
                        + Name(renderer.sharedMaterial) + " " + renderer.MeshName);
            }
            return sb.ToString();
        }

        static string Name(Object o) => o == null ? "-" : o.name;
    }
}
