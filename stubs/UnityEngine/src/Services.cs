// Stand-in for the Unity engine (Application, Time, Input, Debug, PlayerPrefs, Resources, WWW, Screen and other static services): plain working replacement, not Unity's code.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Always Store here, whatever way the program was installed.
    /// </summary>
    public enum ApplicationInstallMode
    {
        Unknown,
        Store,
        DeveloperBuild,
        Adhoc,
        Enterprise,
        Editor
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; }
        /// <summary>
        /// Always "1.0" here, unlike Unity, which gives the version set in the project's player
        /// settings.
        /// </summary>
        public static string version { get { return "1.0"; } }
        public static ApplicationInstallMode installMode { get { return ApplicationInstallMode.Store; } }
        public static string loadedLevelName { get { return Engine.s_level; } }

        /// <summary>The level is swapped in at the end of the current frame.</summary>
        public static void LoadLevel(string name)
        {
            Engine.s_pendingLevel = name;
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            StandIn.Host.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            // Only logs the URL, while Unity opens it in the system's browser.
            Debug.Log("Application.OpenURL: " + url);
        }
    }

    public static class Time
    {
        static readonly Stopwatch s_clock = Stopwatch.StartNew();

        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1;
        public static float realtimeSinceStartup { get { return (float)s_clock.Elapsed.TotalSeconds; } }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        A = 97,
        D = 100,
        S = 115,
        W = 119,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
    }

    /// <summary>Input as the host fed it; a press or release is seen by the next frame.</summary>
    public static class Input
    {
        internal static HashSet<int> s_held = new HashSet<int>();
        internal static HashSet<int> s_pressed = new HashSet<int>();
        internal static HashSet<int> s_released = new HashSet<int>();
        internal static HashSet<int> s_down = new HashSet<int>();
        internal static HashSet<int> s_up = new HashSet<int>();
        internal static Dictionary<string, float> s_axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; internal set; }
        /// <summary>
        /// No touches ever here, while Unity reports the real touches on a touch screen.
        /// </summary>
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }

        public static bool GetKey(KeyCode key) { return s_held.Contains((int)key); }
        public static bool GetKeyDown(KeyCode key) { return s_down.Contains((int)key); }
        public static bool GetKeyUp(KeyCode key) { return s_up.Contains((int)key); }
        public static bool GetMouseButton(int button) { return s_held.Contains(-1 - button); }
        public static bool GetMouseButtonDown(int button) { return s_down.Contains(-1 - button); }
        public static bool GetMouseButtonUp(int button) { return s_up.Contains(-1 - button); }

        /// <summary>
        /// An axis the host never set gives 0 here, while Unity throws an ArgumentException for an
        /// axis not set up in its input manager.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float f;
            return s_axes.TryGetValue(axisName, out f) ? f : 0;
        }

        internal static void Set(int code, bool bDown)
        {
            if (bDown && s_held.Add(code))
            {
                s_pressed.Add(code);
            }
            else if (!bDown && s_held.Remove(code))
            {
                s_released.Add(code);
            }
        }

        internal static void NewFrame()
        {
            s_down = s_pressed;
            s_up = s_released;
            s_pressed = new HashSet<int>();
            s_released = new HashSet<int>();
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine("[Log] " + message); }
        public static void LogWarning(object message) { Console.WriteLine("[Warning] " + message); }
        public static void LogError(object message) { Console.WriteLine("[Error] " + message); }
    }

    /// <summary>Kept in the file STANDIN_PREFS names (default prefs.txt), read when first used, written on each change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_values;
        static string s_path;

        static Dictionary<string, string> Values()
        {
            string path = Environment.GetEnvironmentVariable("STANDIN_PREFS");
            path = string.IsNullOrEmpty(path) ? "prefs.txt" : path;
            if (s_values == null || path != s_path)
            {
                s_path = path;
                s_values = new Dictionary<string, string>();
                if (File.Exists(path))
                {
                    foreach (string line in File.ReadAllLines(path))
                    {
                        int i = line.IndexOf('=');
                        if (i > 0)
                        {
                            s_values[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
                        }
                    }
                }
            }
            return s_values;
        }

        static string Get(string key)
        {
            string s;
            return Values().TryGetValue(key, out s) ? s : null;
        }

        /// <summary>
        /// Writes the whole file on every change, while Unity keeps changes in memory until Save is
        /// called or the application quits.
        /// </summary>
        static void Set(string key, string value)
        {
            Values()[key] = value;
            Save();
        }

        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> p in Values())
            {
                lines.Add(Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value));
            }
            File.WriteAllLines(s_path, lines);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int v;
            return int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0)
        {
            float v;
            return float.TryParse(Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key) ?? defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static void DeleteKey(string key) { Values().Remove(key); Save(); }
    }

    /// <summary>Gives what the host registered under the path, or null.</summary>
    public static class Resources
    {
        public static Object Load(string path)
        {
            Object o;
            return Engine.s_assets.TryGetValue(path, out o) ? o : null;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object o = Load(path);
            return systemTypeInstance.IsInstanceOfType(o) ? o : null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }

        /// <summary>
        /// Unloads nothing here, unlike Unity.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }
    }

    /// <summary>
    /// An HTTP GET started at construction; yielding it waits until it is done. Every host is
    /// reached at 127.0.0.1 (localhost as given) and the port mapped through STANDIN_PORTS.
    /// </summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient s_http = new HttpClient();
        readonly Task<string> m_task;

        public WWW(string url)
        {
            UriBuilder u = new UriBuilder(url);
            if (u.Host != "localhost" && u.Host != "127.0.0.1")
            {
                u.Host = "127.0.0.1";
            }
            u.Port = MapPort(u.Port < 0 ? 80 : u.Port);
            m_task = s_http.GetStringAsync(u.Uri);
        }

        internal static int MapPort(int port)
        {
            foreach (string pair in (Environment.GetEnvironmentVariable("STANDIN_PORTS") ?? "").Split(','))
            {
                string[] p = pair.Split(':');
                int from, to;
                if (p.Length == 2 && int.TryParse(p[0].Trim(), out from) && int.TryParse(p[1].Trim(), out to) && from == port)
                {
                    return to;
                }
            }
            return port;
        }

        public bool isDone { get { return m_task.IsCompleted; } }
        public string text { get { return m_task.IsCompletedSuccessfully ? m_task.Result : ""; } }
        public string error { get { return m_task.IsFaulted ? m_task.Exception.InnerException.Message : null; } }

        /// <summary>
        /// Does nothing, so the request goes on running after disposal.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed 1280 x 720 here, not the real window or device size that Unity reports.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return "standin-" + Environment.MachineName; } }
        public static string deviceModel { get { return "StandIn"; } }
        public static int systemMemorySize { get { return 4096; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
    }

    public static class QualitySettings
    {
        static int s_level;

        public static void SetQualityLevel(int index) { s_level = index; }
        public static int GetQualityLevel() { return s_level; }
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1;
        public static bool pause { get; set; }
    }

    public static class RenderSettings
    {
        public static Color ambientGroundColor { get; set; }
    }

    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal Type m_type;

        public RequireComponent(Type requiredComponent)
        {
            m_type = requiredComponent;
        }
    }

    public sealed class ContextMenu : Attribute
    {
        /// <summary>
        /// The item name is dropped here, while Unity keeps it as menuItem.
        /// </summary>
        public ContextMenu(string itemName)
        {
        }
    }
}
