// Stand-in for Unity's Time, Application, Debug, Screen, Input and Camera (not the engine): the simulated clock of Host.Step, an Android build, keys pressed by the host, no touches.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        /// <summary>Simulated: advances by each frame's unscaled length.</summary>
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = 0;
            frameCount = 0; fixedDeltaTime = 0.02f; timeScale = 1f;
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public enum SystemLanguage { ChineseSimplified = 40, ChineseTraditional = 41, English = 10, French = 14, German = 15, Japanese = 22, Korean = 23, Portuguese = 28, Russian = 30, Spanish = 34, Unknown = 42 }

    public static partial class Application
    {
        /// <summary>
        /// Always reports Android, while Unity reports the platform actually running, so code that
        /// branches on the platform only ever takes its Android path here.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static string version { get; set; } = "1.0";
        public static string persistentDataPath => Host.SaveFolder;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        /// <summary>Asks the host to stop: sets Host.QuitRequested.</summary>
        public static void Quit() => Host.QuitRequested = true;
    }

    public static partial class Host
    {
        /// <summary>Set when the game called Application.Quit().</summary>
        public static bool QuitRequested { get; set; }
        /// <summary>Where Debug writes (standard error by default; null keeps quiet).</summary>
        public static System.IO.TextWriter Log { get; set; } = Console.Error;
    }

    public static partial class Debug
    {
        static void Write(string kind, object message) => Host.Log?.WriteLine("[" + kind + "] " + message);
        public static void Log(object message) => Write("Log", message);
        public static void Log(object message, Object context) => Write("Log", message);
        public static void LogFormat(string format, params object[] args) => Write("Log", string.Format(format, args));
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogWarning(object message, Object context) => Write("Warning", message);
        public static void LogWarningFormat(string format, params object[] args) => Write("Warning", string.Format(format, args));
        public static void LogError(object message) => Write("Error", message);
        public static void LogError(object message, Object context) => Write("Error", message);
        public static void LogErrorFormat(string format, params object[] args) => Write("Error", string.Format(format, args));
        public static void LogException(Exception exception) => Write("Exception", exception);
        public static void LogException(Exception exception, Object context) => Write("Exception", exception);
    }

    public static partial class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        /// <summary>
        /// The fullscreen argument is ignored and the new size holds at once, since only width and
        /// height are stored.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public partial struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Menu = 319, Mouse0 = 323,
    }

    /// <summary>Keys come from Host.PressKey (held down for the next frame); there are no touches and no mouse.</summary>
    public static partial class Input
    {
        internal static readonly HashSet<KeyCode> s_Pending = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();

        internal static void NewFrame()
        {
            s_Up = s_Down;
            s_Down = new HashSet<KeyCode>(s_Pending);
            s_Pending.Clear();
            s_Up.ExceptWith(s_Down);
        }

        public static bool GetKey(KeyCode key) => s_Down.Contains(key);
        /// <summary>
        /// Reads the same set as GetKey, so a key pressed on two frames in a row counts as newly
        /// down on both; in Unity GetKeyDown is true only on the frame the key goes down.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);
        public static bool touchSupported => true;
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
        public static Touch GetTouch(int index) => touches[index];
        /// <summary>
        /// The pointer always sits at the origin and no mouse button is ever pressed, unlike Unity,
        /// which reports the real pointer and buttons.
        /// </summary>
        public static Vector3 mousePosition => Vector3.zero;
        public static bool GetMouseButtonDown(int button) => false;
    }

    /// <summary>An orthographic camera over Screen.width x Screen.height pixels.</summary>
    public partial class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; } = true;
        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>The enabled camera tagged "MainCamera" (or else the first enabled camera).</summary>
        public static Camera main
        {
            get
            {
                Camera any = null;
                foreach (var go in Host.SceneObjects())
                {
                    if (!go.activeInHierarchy) continue;
                    var c = go.GetComponent<Camera>();
                    if (c == null || !c.enabled) continue;
                    if (go.CompareTag("MainCamera")) return c;
                    // Falling back to an untagged camera differs from Unity, where Camera.main is
                    // null when no enabled camera is tagged "MainCamera".
                    if (any == null) any = c;
                }
                return any;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            // Ignores the camera's rotation and its orthographic flag, so every camera maps as an
            // unrotated orthographic one, here and in the two methods below; Unity applies the
            // camera's full view and projection.
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect, c.y + (p.y / Screen.height - 0.5f) * 2f * orthographicSize, c.z + p.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3((p.x - c.x) / (2f * orthographicSize * aspect) + 0.5f, (p.y - c.y) / (2f * orthographicSize) + 0.5f, p.z - c.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var v = WorldToViewportPoint(p);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
    }
}
