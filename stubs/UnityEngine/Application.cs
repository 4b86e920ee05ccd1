// Stand-in for Unity's Time, Input, Screen, Application, PlayerPrefs, Resources and Debug. The host feeds the
// input and builds the scenes.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double last;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// This is fixed at 0.02 and read-only here. In Unity, 0.02 is only the default and the
        /// value can be set.
        /// </summary>
        public static float fixedDeltaTime { get { return 0.02f; } }
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
        internal static void NextFrame()
        {
            double now = clock.Elapsed.TotalSeconds;
            // deltaTime is the real time since the last frame, capped at 0.1 s. Unity caps it at
            // Time.maximumDeltaTime instead, which is a third of a second by default.
            deltaTime = (float)Math.Min(now - last, 0.1);
            last = now;
            time = (float)now;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, LeftShift, Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6,
        Alpha7, Alpha8, Alpha9, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, F1, F2, F3,
        F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    /// <summary>Keys, mouse and touches as the host sets them; "down" and "up" last one frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly HashSet<int> buttons = new HashSet<int>(), buttonsDown = new HashSet<int>();
        static readonly List<Touch> touchList = new List<Touch>();
        static Vector3 lastMousePosition;
        public static Vector3 mousePosition;

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetMouseButton(int button) { return buttons.Contains(button); }
        public static bool GetMouseButtonDown(int button) { return buttonsDown.Contains(button); }
        /// <summary>"Mouse X" and "Mouse Y": how far the mouse moved this frame, a tenth of a pixel a unit.</summary>
        public static float GetAxis(string axisName) { return (axisName == "Mouse X" ? mousePosition.x - lastMousePosition.x : mousePosition.y - lastMousePosition.y) * 0.1f; }
        public static int touchCount { get { return touchList.Count; } }
        public static Touch[] touches { get { return touchList.ToArray(); } }

        public static void PressKey(KeyCode key) { if (held.Add(key)) down.Add(key); }
        public static void ReleaseKey(KeyCode key) { if (held.Remove(key)) up.Add(key); }
        public static void SetMouseButton(int button, bool pressed) { if (pressed && buttons.Add(button)) buttonsDown.Add(button); if (!pressed) buttons.Remove(button); }

        /// <summary>Puts a finger down, moves it or lifts it; the phase follows from what it did before.</summary>
        public static void SetTouch(int fingerId, Vector2 position, bool lifted)
        {
            int i = touchList.FindIndex(t => t.fingerId == fingerId);
            Touch touch = new Touch { fingerId = fingerId, position = position, phase = lifted ? TouchPhase.Ended : TouchPhase.Began };
            if (i < 0) { touchList.Add(touch); return; }
            Vector3 delta = (Vector3)position - (Vector3)touchList[i].position;
            touch.deltaPosition = delta;
            if (!lifted) touch.phase = delta == Vector3.zero ? TouchPhase.Stationary : TouchPhase.Moved;
            touchList[i] = touch;
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            buttonsDown.Clear();
            lastMousePosition = mousePosition;
            touchList.RemoveAll(t => t.phase == TouchPhase.Ended);
            for (int i = 0; i < touchList.Count; i++)
            {
                Touch t = touchList[i];
                t.phase = TouchPhase.Stationary;
                t.deltaPosition = new Vector2(0, 0);
                touchList[i] = t;
            }
        }

        public static void Reset()
        {
            held.Clear(); down.Clear(); up.Clear(); buttons.Clear(); buttonsDown.Clear(); touchList.Clear();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These are plain fields that start at 1280 by 720 and change only when code sets them.
        /// Unity's are read-only and follow the window size.
        /// </summary>
        public static int width = 1280;
        public static int height = 720;
    }

    public static class Application
    {
        static string persistent;
        public static string loadedLevelName { get; internal set; }
        public static bool isQuitting { get; internal set; }
        public static string dataPath { get { return AppContext.BaseDirectory.Replace('\\', '/').TrimEnd('/') + "/Data"; } }

        /// <summary>The folder of PERSISTENT_DATA_PATH, else one under the user's home.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (persistent == null)
                {
                    persistent = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                    if (string.IsNullOrEmpty(persistent))
                        persistent = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".blockgame");
                    Directory.CreateDirectory(persistent);
                }
                return persistent;
            }
            set { persistent = value; }
        }

        /// <summary>The scene goes at the end of the frame and the host builds the named one.</summary>
        public static void LoadLevel(string name)
        {
            if (!Scene.Builders.ContainsKey(name)) { Debug.Log("Level '" + name + "' is not in the build"); return; }
            Scene.pendingLevel = name;
        }

        public static void Quit() { isQuitting = true; Scene.Quit(); }
        /// <summary>
        /// This prints the URL and opens nothing, whereas Unity hands the URL to the system.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("Open URL: " + url); }
    }

    /// <summary>Keys and values, kept in a file in persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string File { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }
        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedFrom != File)
                {
                    loadedFrom = File;
                    values = System.IO.File.Exists(File) ? JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static int GetInt(string key) { return GetInt(key, 0); }
        /// <summary>
        /// A stored value that is not an integer makes int.Parse throw here. Unity gives the
        /// default for a key that holds another type.
        /// </summary>
        public static int GetInt(string key, int defaultValue) { string v; return Values.TryGetValue(key, out v) ? int.Parse(v) : defaultValue; }
        public static string GetString(string key) { string v; return Values.TryGetValue(key, out v) ? v : string.Empty; }
        public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
        public static void SetString(string key, string value)
        {
            Values[key] = value;
            // Every set writes the whole file at once. Unity keeps changes in memory until
            // PlayerPrefs.Save or quitting.
            System.IO.File.WriteAllText(File, JsonSerializer.Serialize(Values));
        }
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
    }

    /// <summary>Files under Resources beside the build, and the objects the host registers (prefabs, models,
    /// materials).</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            foreach (string ext in new[] { ".txt", ".bytes" })
                if (File.Exists(file + ext)) return new TextAsset { name = path, bytes = File.ReadAllBytes(file + ext) };
            Object o;
            return registered.TryGetValue(path, out o) ? o : null;
        }

        /// <summary>Makes the object loadable under path; a GameObject leaves the scene and becomes a prefab.</summary>
        public static void Register(string path, Object obj)
        {
            GameObject go = obj as GameObject;
            if (go != null)
                foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
                {
                    t.gameObject.inScene = false;
                    Scene.objects.Remove(t.gameObject);
                    Scene.behaviours.RemoveAll(b => b.gameObject == t.gameObject);
                }
            registered[path] = obj;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }
}
