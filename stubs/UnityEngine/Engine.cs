// Stand-in for the Unity engine: Time, Input (fed by the runner), Screen, Camera, Application,
// Debug, PlayerPrefs and Gizmos.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime => Loop.DeltaTime;
        /// <summary>
        /// Always equals the frame step of 1/60 and cannot be set; Unity's fixedDeltaTime defaults
        /// to 0.02 and can be changed.
        /// </summary>
        public static float fixedDeltaTime => Loop.DeltaTime;
        public static float time => (float)Loop.Time;
        public static int frameCount => Loop.FrameCount;
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, LeftShift, RightShift, LeftControl, LeftAlt,
        UpArrow, DownArrow, LeftArrow, RightArrow,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Mouse0, Mouse1, Mouse2,
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_pressed = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_released = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_up = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; } = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);

        public static bool GetKey(KeyCode key) => s_held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_up.Contains(key);

        internal static void Press(KeyCode key) => s_pressed.Add(key);
        internal static void Release(KeyCode key) => s_released.Add(key);

        internal static void BeginFrame()
        {
            s_down.Clear();
            s_up.Clear();
            foreach (var key in s_pressed)
            {
                if (s_held.Add(key))
                    s_down.Add(key);
            }
            foreach (var key in s_released)
            {
                if (s_held.Remove(key))
                    s_up.Add(key);
            }
            s_pressed.Clear();
            s_released.Clear();
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;
        public override string ToString() => $"{width} x {height}";
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 here; Unity reports the size of the actual window.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
        public static Resolution currentResolution => new Resolution { width = width, height = height };
    }

    public class Camera : Behaviour
    {
        [SerializeField] private float m_orthographicSize = 5f;

        public float orthographicSize { get => m_orthographicSize; set => m_orthographicSize = value; }
        /// <summary>
        /// Always true here, and ScreenToWorldPoint below ignores the camera's rotation; a Unity
        /// camera can be perspective, and its conversion follows its rotation.
        /// </summary>
        public bool orthographic => true;
        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in Object.FindObjectsOfType(typeof(Camera)))
                {
                    if (camera.enabled && camera.CompareTag("MainCamera"))
                        return camera;
                }
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var center = transform.position;
            var x = center.x + (position.x / Screen.width * 2 - 1) * m_orthographicSize * aspect;
            var y = center.y + (position.y / Screen.height * 2 - 1) * m_orthographicSize;
            return new Vector3(x, y, center.z + position.z);
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        public static string dataPath => AppContext.BaseDirectory;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        /// <summary>The setting UNITY_PERSISTENT_DATA_PATH points it elsewhere.</summary>
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(AppContext.BaseDirectory, "PersistentData");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static bool isPlaying => true;
        internal static bool QuitRequested;

        /// <summary>
        /// Only sets QuitRequested and prints a line; Unity's Quit shuts the player down.
        /// </summary>
        public static void Quit()
        {
            QuitRequested = true;
            PlayerHost.Print("[quit]");
        }

        internal static void Raise(string pCondition, string pTrace, LogType pType) => logMessageReceived?.Invoke(pCondition, pTrace, pType);
    }

    public static class Debug
    {
        public static void Log(object message) => Write("log", message, LogType.Log);
        public static void LogWarning(object message) => Write("warning", message, LogType.Warning);
        public static void LogError(object message) => Write("error", message, LogType.Error);
        public static void LogException(Exception exception) => Write("exception", exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace);
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

        private static void Write(string pKind, object pMessage, LogType pType, string pTrace = "")
        {
            var text = pMessage?.ToString() ?? "Null";
            PlayerHost.Print($"[{pKind}] {text.Replace("\r", "").Replace("\n", " | ")}");
            Application.Raise(text, pTrace ?? "", pType);
        }
    }

    /// <summary>Kept in a file under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, JsonElement> Read() =>
            File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : new Dictionary<string, JsonElement>();

        private static void Write(string pKey, object pValue)
        {
            var values = Read();
            values[pKey] = JsonSerializer.SerializeToElement(pValue);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }

        public static bool HasKey(string key) => Read().ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Read().TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;
        public static void SetInt(string key, int value) => Write(key, value);
        /// <summary>
        /// Empty because each Set already rewrites the file; Unity keeps changes in memory until
        /// Save or quit.
        /// </summary>
        public static void Save() { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
