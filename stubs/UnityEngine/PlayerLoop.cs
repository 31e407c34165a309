// Stand-in for the Unity engine's player loop, scene loading and screen. The host registers a
// scene's builder by name, loads it, and runs frames of 1/60 s: Start, Update, the animators, and
// once a second of play a block that shows what the frame holds.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine.Audio;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal const float Step = 1f / 60;
        internal static readonly List<GameObject> objects = new();
        internal static string activeScene, pendingScene;
        internal static bool quit;

        static readonly Dictionary<string, Action> scenes = new();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new();
        static bool loading;
        static int frame;

        public static void AddScene(string name, Action build) => scenes[name] = build;

        /// <summary>A first load: every object goes, those given to DontDestroyOnLoad too, and time starts again.</summary>
        public static void Load(string name)
        {
            foreach (GameObject obj in objects.ToArray()) Object.Destroy(obj);
            Time.time = 0;
            Time.timeScale = 1;
            frame = 0;
            quit = false;
            pendingScene = null;
            Input.Clear();
            AudioSource.shots.Clear();
            Build(name);
        }

        static void Build(string name)
        {
            activeScene = name;
            AudioMixer.all.Clear();
            loading = true;
            scenes[name]();
            loading = false;
            Awaken();
        }

        /// <summary>Runs frames in real time, with keys from the terminal, until Application.Quit.</summary>
        public static void Run(string name)
        {
            Load(name);
            new Thread(ReadKeys) { IsBackground = true }.Start();
            var clock = Stopwatch.StartNew();
            for (long n = 1; Frame(); n++)
            {
                long wait = n * 1000 / 60 - clock.ElapsedMilliseconds;
                if (wait > 0) Thread.Sleep((int)wait);
            }
        }

        /// <summary>Each character is one press of its key: Space, Enter or z.</summary>
        static void ReadKeys()
        {
            for (int c; (c = Console.IsInputRedirected ? Console.In.Read() : Console.ReadKey(true).KeyChar) >= 0;)
            {
                if (c == ' ') Input.Press(KeyCode.Space);
                else if (c == '\r' || c == '\n') Input.Press(KeyCode.Return);
                else if (c == 'z') Input.Press(KeyCode.Z);
            }
        }

        /// <summary>One frame; false once Application.Quit has been called.</summary>
        public static bool Frame()
        {
            Input.NextFrame();
            Time.deltaTime = Step * Time.timeScale;
            Time.time += Time.deltaTime;
            // Only Awake, Start, Update, animation events and OnAnimatorIK reach behaviours here.
            // Unity's FixedUpdate, LateUpdate, OnEnable, OnDisable and OnDestroy are never called
            // by this loop.
            foreach (MonoBehaviour b in Active<MonoBehaviour>().Where(b => b.awoken && !b.started).ToArray())
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (MonoBehaviour b in Active<MonoBehaviour>().ToArray())
            {
                if (b.started && b.gameObject.activeInHierarchy) Call(b, "Update");
            }
            foreach (Animator animator in Active<Animator>().ToArray()) animator.Advance();
            foreach (AudioSource source in Active<AudioSource>()) source.Advance();
            if (++frame % 60 == 0) Console.Write(Show());
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                foreach (GameObject obj in objects.ToArray())
                {
                    if (!Kept(obj.transform)) Object.Destroy(obj);
                }
                Build(name);
            }
            return !quit;
        }

        static bool Kept(Transform t) => t != null && (t.gameObject.keep || Kept(t.parent));

        static IEnumerable<T> Active<T>() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>());

        /// <summary>Awake for every behaviour first active in a loaded scene.</summary>
        internal static void Awaken()
        {
            if (loading) return;
            foreach (MonoBehaviour b in Active<MonoBehaviour>().Where(b => !b.awoken).ToArray())
            {
                b.awoken = true;
                Call(b, "Awake");
            }
        }

        internal static void Send(GameObject obj, string method, int parameter)
        {
            foreach (MonoBehaviour b in obj.components.OfType<MonoBehaviour>().ToArray()) Call(b, method, parameter);
        }

        /// <summary>An exception is printed as the console would, and the loop goes on.</summary>
        static void Call(MonoBehaviour b, string method, params object[] args)
        {
            var key = (b.GetType(), method);
            if (!methods.TryGetValue(key, out MethodInfo info))
            {
                methods[key] = info = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            if (info == null) return;
            try
            {
                // A Start written as a coroutine runs none of its body here, because the returned
                // enumerator is dropped. Unity runs it as a coroutine.
                info.Invoke(b, info.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException.GetType().Name + ": " + e.InnerException.Message + "\n" + e.InnerException.StackTrace);
            }
        }

        /// <summary>The screen: what the frame holds.</summary>
        static string Show()
        {
            var s = new StringBuilder(FormattableString.Invariant($"--- {Time.time:0.00} s ---\n"));
            void Line(FormattableString text) => s.Append(FormattableString.Invariant(text)).Append('\n');
            foreach (Camera c in Active<Camera>()) Line($"camera {c.gameObject.name} at {c.transform.position} fov {c.fieldOfView:0.0}");
            Line($"ambient {RenderSettings.ambientLight}");
            foreach (Light l in Active<Light>()) Line($"light {l.gameObject.name} {l.color}");
            foreach (PostProcessVolume v in Active<PostProcessVolume>())
            {
                foreach (ColorGrading g in v.profile.settings.OfType<ColorGrading>()) Line($"post exposure {g.postExposure.value:0.00}");
                foreach (LensDistortion d in v.profile.settings.OfType<LensDistortion>()) Line($"lens distortion {d.intensity.value:0.00}");
            }
            foreach (CanvasGroup g in Active<CanvasGroup>()) Line($"canvas {g.gameObject.name} alpha {g.alpha:0.00}");
            foreach (Text t in Active<Text>()) Line($"text {t.gameObject.name}: {t.text}");
            foreach (Animator a in Active<Animator>())
            {
                string states = string.Join(" ", a.bools.Where(b => b.Value).Select(b => b.Key));
                Line($"animator {a.gameObject.name} [{states}] speed {a.floats.GetValueOrDefault("speed"):0.00} at {a.transform.position}");
                if (a.lookAtWeight > 0) Line($"  look-at {a.lookAtWeight:0.00} toward {a.lookAtPosition}");
            }
            foreach (AudioSource a in Active<AudioSource>().Where(a => a.isPlaying)) Line($"audio {a.gameObject.name}: {a.clip.name} volume {a.volume:0.00}");
            foreach (AudioMixer m in AudioMixer.all) Line($"mixer {string.Join(", ", m.values.Select(v => FormattableString.Invariant($"{v.Key} {v.Value:0.0} dB")))}");
            if (AudioSource.shots.Count > 0) Line($"one-shots {string.Join(", ", AudioSource.shots.Select(p => $"{p.Key} x {p.Value}"))}");
            AudioSource.shots.Clear();
            return s.ToString();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>A load takes effect after the current frame; objects given to DontDestroyOnLoad stay.</summary>
    public static class SceneManager
    {
        /// <summary>
        /// A name with no registered builder throws KeyNotFoundException out of the frame that
        /// loads it, after the old objects are destroyed. Unity logs an error and keeps the current
        /// scene.
        /// </summary>
        public static void LoadScene(string sceneName) => PlayerLoop.pendingScene = sceneName;
        public static Scene GetActiveScene() => new Scene { name = PlayerLoop.activeScene };
    }
}
