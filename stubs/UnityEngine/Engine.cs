// Stand-in for Unity's engine (UnityEngine): the frame loop, scenes, coroutines, time, input and the
// application. The player and the tests drive it with Engine.Frame; the player registers each scene's builder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        public static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        public static int scene = -1;
        public static bool quit;
        internal static int pending = -1;
        internal static float time;
        internal static bool building;
        static readonly List<(Behaviour owner, IEnumerator routine)> routines = new List<(Behaviour, IEnumerator)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double last;

        // Destroys every object, kept ones too, and forgets the preferences read.
        public static void Reset()
        {
            objects.ToList().ForEach(go => go.Kill());
            routines.Clear();
            scene = pending = -1;
            quit = false;
            Time.timeScale = 1;
            PlayerPrefs.values = null;
            TouchScreenKeyboard.current = null;
            Input.next.Clear();
            last = clock.Elapsed.TotalSeconds;
        }

        // One frame, about 60 a second: a scene asked for is loaded, then each active behaviour is
        // started, updated, and its coroutines go on.
        public static void Frame()
        {
            double now;
            while ((now = clock.Elapsed.TotalSeconds) < last + 1 / 60.0)
            {
                Thread.Sleep(1);
            }
            // Not capped here, unlike Unity, where Time.maximumDeltaTime limits deltaTime.
            Time.unscaledDeltaTime = (float)(now - last);
            Time.deltaTime = Time.unscaledDeltaTime * Time.timeScale;
            time += Time.deltaTime;
            last = now;
            Input.down = Input.next;
            Input.next = new HashSet<KeyCode>();
            if (pending >= 0)
            {
                Load();
            }
            var waiting = routines.ToList();
            foreach (GameObject go in objects.ToList())
            {
                foreach (Behaviour b in go.GetComponents<Behaviour>())
                {
                    if (b.enabled && !b.destroyed && go.activeInHierarchy)
                    {
                        if (!b.started)
                        {
                            b.started = true;
                            Call(b, "Start");
                        }
                        // FixedUpdate runs once in every frame, just before Update, unlike Unity,
                        // which runs it on its own fixed timestep, zero or several times a frame.
                        Call(b, "FixedUpdate");
                        Call(b, "Update");
                    }
                }
            }
            foreach (var r in waiting)
            {
                // Only a destroyed owner ends a coroutine here; unlike Unity, deactivating the
                // owner's object leaves its coroutines running.
                if (r.owner == null || Ready(r.routine.Current) && !Step(r.routine))
                {
                    routines.Remove(r);
                }
            }
        }

        static void Load()
        {
            scene = pending;
            pending = -1;
            Console.WriteLine("Loading scene " + scene);
            objects.Where(go => !go.Kept).ToList().ForEach(go => go.Kill());
            building = true;
            scenes[scene]();
            building = false;
            objects.ToList().ForEach(Awake);
        }

        internal static void Awake(GameObject go)
        {
            foreach (Behaviour b in go.GetComponents<Behaviour>())
            {
                if (!b.awoken && !b.destroyed)
                {
                    b.awoken = true;
                    Call(b, "Awake");
                }
            }
        }

        static void Call(Behaviour b, string name)
        {
            Type t = b.GetType();
            if (!methods.TryGetValue((t, name), out MethodInfo m))
            {
                methods[(t, name)] = m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            }
            try
            {
                m?.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        internal static void Run(Behaviour owner, IEnumerator routine)
        {
            if (Step(routine))
            {
                routines.Add((owner, routine));
            }
        }

        static bool Step(IEnumerator routine)
        {
            try
            {
                return routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return false;
            }
        }

        static bool Ready(object wait)
        {
            return wait is WaitForSeconds w ? time >= w.until : !(wait is WWW www) || www.isDone;
        }
    }

    public class WaitForSeconds
    {
        internal float until;

        public WaitForSeconds(float seconds)
        {
            // The end time is fixed when the object is made, unlike Unity, which counts from when
            // it is yielded; a reused instance here stops waiting.
            until = Engine.time + seconds;
        }
    }

    public static class Time
    {
        public static float timeScale = 1, deltaTime, unscaledDeltaTime;
    }

    public enum KeyCode
    {
        Escape,
        P
    }

    public static class Input
    {
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>(), next = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        // The player's: a person pressed the key; it is down for the next frame.
        public static void Press(KeyCode key)
        {
            next.Add(key);
        }
    }

    public enum RuntimePlatform
    {
        WindowsEditor,
        Android,
        IPhonePlayer,
        LinuxPlayer
    }

    public static class Application
    {
        public static bool runInBackground;
        /// <summary>
        /// Always LinuxPlayer whatever the machine, unlike Unity, which reports the platform
        /// actually running.
        /// </summary>
        public static readonly RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// A fixed value, unlike Unity, which gives the version set in the project.
        /// </summary>
        public static readonly string version = "1.0";

        public static void Quit()
        {
            Engine.quit = true;
        }

        public static void LoadLevel(int index)
        {
            Engine.pending = index;
        }

        // The renderer's stand-in: nothing is drawn, so the picture is one blank pixel.
        public static void CaptureScreenshot(string filename, int superSize)
        {
            File.WriteAllBytes(filename, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII="));
        }
    }

    public static class QualitySettings
    {
        /// <summary>
        /// Does nothing, unlike Unity, which switches to the quality level at that index.
        /// </summary>
        public static void SetQualityLevel(int index)
        {
        }
    }

    public static class SystemInfo
    {
        public static readonly int processorCount = Environment.ProcessorCount;
        /// <summary>
        /// Always 0, unlike Unity, which reports the processor frequency in MHz.
        /// </summary>
        public static readonly int processorFrequency = 0;
        /// <summary>
        /// The operating system's version string, not a device model as Unity gives.
        /// </summary>
        public static readonly string deviceModel = Environment.OSVersion.ToString();
        public static readonly string deviceUniqueIdentifier = Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName)));
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    // Kept in a file, UNITY_PLAYERPREFS, or unity-playerprefs.txt in the user's application data.
    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> values;

        static string FilePath
        {
            get { return Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity-playerprefs.txt"); }
        }

        static Dictionary<string, string> Values
        {
            get { return values ??= File.Exists(FilePath) ? File.ReadAllLines(FilePath).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>(); }
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value.ToString();
        }

        public static int GetInt(string key)
        {
            int.TryParse(Values.GetValueOrDefault(key), out int value);
            return value;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static string GetString(string key)
        {
            return Values.GetValueOrDefault(key, string.Empty);
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllLines(FilePath, Values.Select(p => p.Key + "=" + p.Value));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int index)
        {
            Engine.pending = index;
        }
    }
}
