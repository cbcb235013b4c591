// Stand-in for Unity's static services: Time, Input, Debug, Resources, PlayerPrefs, Application, Screen, LayerMask, Shader, SceneManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// The value starts at 0.04 s here, whereas Unity measures the time each frame took.
        /// </summary>
        public static float deltaTime { get; internal set; } = 0.04f;
        public static float time { get; internal set; }
    }

    public enum KeyCode
    {
        None = 0,
        A = 97,
        D = 100,
        F = 102,
        S = 115
    }

    public static class Input
    {
        static readonly bool[] held = new bool[3];
        static readonly bool[] down = new bool[3];
        static readonly bool[] up = new bool[3];
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => down[button];
        public static bool GetMouseButtonUp(int button) => up[button];
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        /// <summary>Presses or releases a mouse button (or the touch) before the next frame.</summary>
        public static void SetMouseButton(int button, bool pressed)
        {
            if (held[button] != pressed)
            {
                (pressed ? down : up)[button] = true;
            }
            held[button] = pressed;
        }

        /// <summary>Moves the pointer to a screen position.</summary>
        public static void SetMousePosition(Vector3 position) => mousePosition = position;

        /// <summary>Presses a key for the next frame.</summary>
        public static void PressKey(KeyCode key) => keysDown.Add(key);

        internal static void EndFrame()
        {
            Array.Clear(down, 0, 3);
            Array.Clear(up, 0, 3);
            keysDown.Clear();
        }

        internal static void Clear()
        {
            EndFrame();
            Array.Clear(held, 0, 3);
            mousePosition = Vector3.zero;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogFormat(string format, params object[] args) => Console.WriteLine(format, args);

        /// <summary>
        /// Nothing is drawn here, unlike Unity, which shows the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            Object asset = Engine.Asset(path);
            if (asset != null)
            {
                return asset as T ?? (asset as GameObject)?.GetComponent<T>();
            }
            if (typeof(Component).IsAssignableFrom(typeof(T)) || typeof(T) == typeof(GameObject) || typeof(T).IsAbstract)
            {
                return null;
            }
            // A missing asset of a plain type is created and cached here, whereas Unity returns
            // null.
            T art = (T)Activator.CreateInstance(typeof(T), true);
            art.name = path.Split('/').Last();
            Engine.Art(path, art);
            return art;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return Engine.AssetsUnder(path).Select(a => a as T ?? (a as GameObject)?.GetComponent<T>()).Where(a => a != null).ToArray();
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, int> ints;

        static string File => Path.Combine(Engine.DataPath, "playerprefs.json");

        static Dictionary<string, int> Ints
        {
            get
            {
                if (ints == null)
                {
                    ints = System.IO.File.Exists(File) ? JsonSerializer.Deserialize<Dictionary<string, int>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, int>();
                }
                return ints;
            }
        }

        public static int GetInt(string key) => Ints.TryGetValue(key, out int v) ? v : 0;

        public static void SetInt(string key, int value)
        {
            Ints[key] = value;
            Directory.CreateDirectory(Engine.DataPath);
            System.IO.File.WriteAllText(File, JsonSerializer.Serialize(Ints));
        }

        internal static void Unload() => ints = null;
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(Engine.DataPath);
                return Engine.DataPath;
            }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed here, unlike Unity, which reports the real display.
        /// </summary>
        public static int width => 1080;
        internal static int height => 1920;
    }

    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            int i = names.IndexOf(layerName);
            if (i < 0)
            {
                // An unknown name gets a new layer here, whereas Unity returns -1.
                names.Add(layerName);
                i = names.Count - 1;
            }
            return i;
        }
    }

    public static class Shader
    {
        static readonly List<string> properties = new List<string>();

        public static int PropertyToID(string name)
        {
            if (!properties.Contains(name))
            {
                properties.Add(name);
            }
            return properties.IndexOf(name);
        }

        internal static string NameOf(int id) => id >= 0 && id < properties.Count ? properties[id] : "#" + id;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
    }
}
