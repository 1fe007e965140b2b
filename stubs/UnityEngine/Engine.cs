// Stand-in for the Unity engine's runtime (UnityEngine): the frame loop with script messages,
// coroutines and Invoke, scenes and their loading, PlayerPrefs in a file, Resources placeholders,
// Time, Application, Debug, Screen and Input. Host is the small API through which the host
// (the example, or a test's helper) steps frames and gives input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>What the host does: start a world, step frames, give input, and read the log.</summary>
    public static class Host
    {
        public static readonly List<string> Log = new List<string>();
        public static event Action<string> Logged;
        /// <summary>Called with a scene's name once it is loaded, to create that scene's objects.</summary>
        public static Action<string> SceneLoaded;

        /// <summary>A new launch: an empty first scene and the PlayerPrefs kept under this folder.</summary>
        public static void Reset(string persistentDataPath)
        {
            foreach (GameObject g in World.objects.ToList()) World.DestroyNow(g);
            World.objects.Clear();
            World.routines.Clear();
            World.invokes.Clear();
            World.pending.Clear();
            World.pendingScene = null;
            Resources.cache.Clear();
            Log.Clear();
            Time.time = 0; Time.frameCount = 0; Time.timeScale = 1;
            Input.Reset();
            ScreenSize(1280, 720);
            Application.persistentDataPath = persistentDataPath;
            Directory.CreateDirectory(persistentDataPath);
            PlayerPrefs.Load();
            SceneManager.active = new Scene(ProjectSettings.Scenes[0], 0);
        }

        public static void Step(float deltaTime = 0.02f) => World.Step(deltaTime);
        public static void SetAxis(string axis, float value) => Input.axes[axis] = value;
        /// <summary>A finger (or the left mouse button) down at this screen position, or lifted with null.</summary>
        public static void Pointer(Vector2? position) => Input.target = position;
        public static bool PointerOverUI { set => EventSystems.EventSystem.pointerOverUI = value; }
        /// <summary>A click at a GUI position (from the top left) that the next OnGUI pass sees.</summary>
        public static void ClickGUI(Vector2 position) => GUI.click = position;
        public static void ScreenSize(int width, int height) { Screen.width = width; Screen.height = height; }
        /// <summary>Takes an object out of the scene and makes it an asset, as a prefab is.</summary>
        public static void MakeAsset(GameObject root)
        {
            root.isAsset = true;
            World.RefreshTree(root);
        }

        internal static void Write(string line)
        {
            Log.Add(line);
            Logged?.Invoke(line);
        }
    }

    static class ProjectSettings
    {
        static Dictionary<string, string> values;
        static string Get(string key)
        {
            values ??= File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings.txt"))
                .Where(l => l.Contains(':')).ToDictionary(l => l.Split(':')[0].Trim(), l => l.Substring(l.IndexOf(':') + 1).Trim());
            return values[key];
        }
        public static string ProductName => Get("productName");
        public static string[] Scenes => Get("scenes").Split(',').Select(s => s.Trim()).ToArray();
    }

    static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        public static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return cache[(type, name)] = m;
        }

        /// <summary>Calls a script's message if it has one; an exception is logged, as Unity does, and the frame goes on.</summary>
        public static void Send(Component c, string name, object arg = null)
        {
            if (!(c is MonoBehaviour mb)) return;
            MethodInfo m = Find(c.GetType(), name);
            if (m == null) return;
            try
            {
                // Any message returning IEnumerator becomes a coroutine here, Update included,
                // whereas Unity reports an error for an Update coroutine.
                object r = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (r is IEnumerator e) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError("Exception in " + c.GetType().Name + "." + name + ": " + e.InnerException);
            }
        }
    }

    internal class Routine
    {
        public MonoBehaviour owner;
        public IEnumerator body;
        public object wait;
        public float resumeAt;
        public int frame;
        public bool done;
    }

    internal class Invocation
    {
        public MonoBehaviour owner;
        public string method;
        public float at, repeat;
    }

    /// <summary>All objects of the running game and the frame loop over them.</summary>
    static class World
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        public static readonly List<Routine> routines = new List<Routine>();
        public static readonly List<Invocation> invokes = new List<Invocation>();
        public static readonly List<Object> pending = new List<Object>();
        public static string pendingScene;

        public static IEnumerable<GameObject> LiveObjects() => objects.Where(g => !g.destroyed && !g.transform.root.gameObject.isAsset).ToList();
        static IEnumerable<Component> Running() => LiveObjects().SelectMany(g => g.components.ToList()).Where(c => c.running).ToList();

        public static void RefreshTree(GameObject root)
        {
            foreach (Transform t in root.transform.Subtree())
                foreach (Component c in t.gameObject.components.ToList()) c.Refresh();
        }

        public static void Step(float dt)
        {
            Time.frameCount++;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.BeginFrame();
            foreach (Component c in Running().Where(c => !c.started))
            {
                c.started = true;
                if (c.running) Messages.Send(c, "Start");
            }
            // FixedUpdate and the physics step run exactly once per frame whatever the delta,
            // unlike Unity, which runs them as many times as fixedDeltaTime fits into the elapsed
            // time, possibly none.
            Phase("FixedUpdate");
            Physics.Simulate();
            Phase("Update");
            ResumeRoutines(false);
            RunInvokes();
            Phase("LateUpdate");
            // OnAnimatorIK comes after LateUpdate with layer 0 for every running script beside an
            // Animator; Unity sends it during the animation update, before LateUpdate, and only
            // for layers with IK Pass on.
            foreach (Animator a in Running().OfType<Animator>())
                foreach (Component c in a.gameObject.components.ToList().Where(c => c.running && c.started)) Messages.Send(c, "OnAnimatorIK", 0);
            // OnGUI is sent once a frame, so a host click is seen by one pass; Unity calls OnGUI
            // several times a frame, once per event.
            Phase("OnGUI");
            GUI.click = null;
            ResumeRoutines(true);
            foreach (Object o in pending.ToList()) DestroyNow(o);
            pending.Clear();
            if (pendingScene != null) LoadScene();
        }

        static void Phase(string message)
        {
            foreach (Component c in Running().Where(c => c.started))
            {
                if (!c.running) continue;
                if (c is IEngineUpdate e && message == "Update") e.EngineUpdate();
                Messages.Send(c, message);
            }
        }

        public static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator body)
        {
            var r = new Routine { owner = owner, body = body };
            routines.Add(r);
            Advance(r);
            // The returned handle is not tied to the routine, so a coroutine that yields it
            // resumes next frame instead of waiting for the nested one to finish as in Unity.
            return new Coroutine();
        }

        static void Advance(Routine r)
        {
            try
            {
                if (!r.body.MoveNext()) { r.done = true; return; }
            }
            catch (Exception e)
            {
                r.done = true;
                Debug.LogError("Exception in coroutine of " + r.owner.GetType().Name + ": " + e);
                return;
            }
            r.wait = r.body.Current;
            r.frame = Time.frameCount;
            if (r.wait is WaitForSeconds w) r.resumeAt = Time.time + w.seconds;
            // A yielded WWW blocks the whole frame until the download ends; in Unity the frame
            // loop keeps running while it loads.
            if (r.wait is WWW www) www.Finish();
        }

        static void ResumeRoutines(bool endOfFrame)
        {
            foreach (Routine r in routines.ToList())
            {
                if (r.done || r.owner == null || !r.owner.gameObject.Live) { routines.Remove(r); continue; }
                if ((r.wait is WaitForEndOfFrame) != endOfFrame) continue;
                if (!endOfFrame && (r.frame == Time.frameCount || r.wait is WaitForSeconds && Time.time < r.resumeAt)) continue;
                Advance(r);
            }
        }

        public static void StopRoutines(MonoBehaviour owner) => routines.RemoveAll(r => r.owner == owner);

        public static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat) =>
            invokes.Add(new Invocation { owner = owner, method = method, at = Time.time + time, repeat = repeat });

        static void RunInvokes()
        {
            foreach (Invocation i in invokes.ToList())
            {
                if (i.owner == null) { invokes.Remove(i); continue; }
                if (i.at > Time.time + 1e-5f) continue;
                if (i.repeat < 0) invokes.Remove(i);
                else i.at += i.repeat;
                Messages.Send(i.owner, i.method);
            }
        }

        public static void MarkDestroy(Object o)
        {
            if (o.pendingDestroy) return;
            o.pendingDestroy = true;
            pending.Add(o);
        }

        public static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                foreach (Transform t in g.transform.Subtree().Reverse())
                {
                    foreach (Component c in t.gameObject.components.ToList()) DestroyNow(c);
                    t.gameObject.destroyed = true;
                }
                g.transform.parentField?.children.Remove(g.transform);
                g.transform.parentField = null;
                objects.RemoveAll(x => x.destroyed);
            }
            else if (o is Component c)
            {
                if (c.running) { c.running = false; Messages.Send(c, "OnDisable"); }
                if (c.awoken) Messages.Send(c, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                if (c is MonoBehaviour mb) { StopRoutines(mb); invokes.RemoveAll(i => i.owner == mb); }
            }
            else o.destroyed = true;
        }

        static void LoadScene()
        {
            string name = pendingScene;
            pendingScene = null;
            Host.Write("LoadScene " + name);
            foreach (GameObject g in LiveObjects().Where(g => g.transform.parent == null && !g.dontDestroy)) DestroyNow(g);
            SceneManager.active = new Scene(name, Array.IndexOf(ProjectSettings.Scenes, name));
            Host.SceneLoaded?.Invoke(name);
            foreach (Component c in Running()) Messages.Send(c, "OnLevelWasLoaded", SceneManager.active.buildIndex);
        }
    }

    /// <summary>Engine components that do their own work each frame, before the scripts' Update.</summary>
    interface IEngineUpdate { void EngineUpdate(); }

    public sealed class Coroutine { }
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public class AsyncOperation : YieldInstruction { }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Host.Write(message?.ToString() ?? "Null");
        public static void LogError(object message) => Host.Write("Error: " + message);
    }

    public static class Screen
    {
        public static int width { get; internal set; }
        public static int height { get; internal set; }
    }

    public static class Application
    {
        public static string persistentDataPath { get; internal set; } = Path.Combine(Path.GetTempPath(), "UnityGame");
        public static string productName => ProjectSettings.ProductName;
        public static string loadedLevelName => SceneManager.GetActiveScene().name;
        public static void LoadLevel(string name) => SceneManager.LoadScene(name);
        /// <summary>
        /// OpenURL and Quit only write to the log; Unity opens the address and ends the player.
        /// </summary>
        public static void OpenURL(string url) => Host.Write("OpenURL " + url);
        public static void Quit() => Host.Write("Quit");
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs = new Dictionary<string, object>();
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        internal static void Load()
        {
            prefs = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return;
            foreach (string[] f in File.ReadAllLines(FilePath).Select(l => l.Split('\t')).Where(f => f.Length == 3))
            {
                string v = Uri.UnescapeDataString(f[2]);
                prefs[Uri.UnescapeDataString(f[0])] = f[1] == "i" ? int.Parse(v) : (object)v;
            }
        }

        static void Set(string key, object value)
        {
            if (prefs.TryGetValue(key, out object old) && Equals(old, value)) return;
            prefs[key] = value;
            Host.Write("PlayerPrefs " + key + " = " + Convert.ToString(value, CultureInfo.InvariantCulture));
            // Every changed value is written to the file at once; Unity keeps prefs in memory
            // until Save is called or the application quits.
            Save();
        }

        public static void Save() => File.WriteAllLines(FilePath, prefs.Select(p => Uri.EscapeDataString(p.Key) + "\t" +
            (p.Value is int ? "i" : "s") + "\t" + Uri.EscapeDataString(Convert.ToString(p.Value, CultureInfo.InvariantCulture))));

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
    }

    /// <summary>Blank placeholder assets under Resources/ beside the game: .mat, .controller, and .prefab (one component type a line).</summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            if (cache.TryGetValue(path, out Object o)) return o;
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null) return null;
            string name = Path.GetFileName(path);
            switch (Path.GetExtension(file))
            {
                case ".mat": o = new Material((Shader)null) { name = name }; break;
                case ".controller": o = new RuntimeAnimatorController { name = name }; break;
                case ".prefab":
                    var go = new GameObject(name);
                    Host.MakeAsset(go);
                    foreach (string type in File.ReadAllLines(file).Where(l => l.Trim() != ""))
                        go.AddComponent(typeof(Object).Assembly.GetTypes().First(t => t.Name == type.Trim()));
                    o = go;
                    break;
            }
            return cache[path] = o;
        }
    }

    /// <summary>Input as the host gives it: one pointer (a finger that is also mouse button 0) and named axes.</summary>
    public static class Input
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static Vector2? target;
        static bool pressed, down, up;
        static Vector2 position;

        internal static void Reset() { axes.Clear(); target = null; pressed = down = up = false; }
        internal static void BeginFrame()
        {
            bool now = target.HasValue;
            down = now && !pressed;
            up = !now && pressed;
            pressed = now;
            if (now) position = target.Value;
        }

        public static int touchCount => pressed || up ? 1 : 0;
        public static Vector3 mousePosition => position;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        /// <summary>
        /// The host's value comes back raw; Unity smooths keyboard and joystick axes with
        /// sensitivity and gravity.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; }
        public int buildIndex { get; }
        public Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
    }

    public static class SceneManager
    {
        internal static Scene active;
        public static Scene GetActiveScene() => active;

        /// <summary>Loads at the end of the frame; a scene that is not in the build list is refused.</summary>
        public static void LoadScene(string sceneName)
        {
            if (!ProjectSettings.Scenes.Contains(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            World.pendingScene = sceneName;
        }
        /// <summary>
        /// An index outside the build list throws here, where Unity logs an error instead.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) => LoadScene(ProjectSettings.Scenes[sceneBuildIndex]);
    }
}
