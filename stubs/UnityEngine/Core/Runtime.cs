// Unity engine stand-in: time, input, screen, application, logging and player prefs, driven by the host loop.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        private static float _fixedTime;
        private static bool _inFixed;
        private static float _deltaTime;

        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;

        public static float deltaTime
        {
            get { return _inFixed ? fixedDeltaTime : _deltaTime; }
        }

        public static float fixedUnscaledDeltaTime
        {
            get { return timeScale > 0f ? fixedDeltaTime / timeScale : fixedDeltaTime; }
        }

        public static float fixedTime
        {
            get { return _fixedTime; }
        }

        internal static void Reset()
        {
            time = unscaledTime = realtimeSinceStartup = unscaledDeltaTime = _deltaTime = _fixedTime = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            // realtimeSinceStartup advances only by the dt the host passes in, so it is simulated
            // time, while Unity's reads the real clock.
            realtimeSinceStartup += dt;
            _deltaTime = dt * timeScale;
            time += _deltaTime;
        }

        internal static bool NextFixedStep()
        {
            if (fixedDeltaTime <= 0f || _fixedTime + fixedDeltaTime > time + 1e-6f) return false;
            _fixedTime += fixedDeltaTime;
            _inFixed = true;
            return true;
        }

        internal static void EndFixedSteps()
        {
            _inFixed = false;
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; internal set; }
        public Vector2 position { get; internal set; }
        public Vector2 deltaPosition { get; internal set; }
        public TouchPhase phase { get; internal set; }
    }

    /// <summary>
    /// Only three key codes exist here, with Unity's numbers for Escape and A; Unity's enum covers
    /// every key.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        A = 97
    }

    /// <summary>Input as the host sets it: one finger (also seen as the left mouse button), keys and the accelerometer.</summary>
    public static class Input
    {
        private static bool _fingerDown;
        private static bool _wasDown;
        private static Vector2 _finger;
        private static Vector2 _lastFinger;
        private static readonly HashSet<KeyCode> PressedKeys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> KeysThisFrame = new HashSet<KeyCode>();
        private static bool _down;
        private static bool _up;

        public static Vector3 acceleration { get; private set; }

        public static Vector3 mousePosition
        {
            get { return new Vector3(_finger.x, _finger.y, 0f); }
        }

        internal static void Reset()
        {
            _fingerDown = _wasDown = _down = _up = false;
            _finger = _lastFinger = Vector2.zero;
            PressedKeys.Clear();
            KeysThisFrame.Clear();
            acceleration = new Vector3(0f, -1f, 0f);
        }

        /// <summary>Host: the finger is on the screen at (x, y) pixels, origin bottom-left.</summary>
        public static void HostTouch(float x, float y)
        {
            _fingerDown = true;
            _finger = new Vector2(x, y);
        }

        /// <summary>Host: the finger leaves the screen.</summary>
        public static void HostRelease()
        {
            _fingerDown = false;
        }

        /// <summary>Host: a key is pressed during the next frame.</summary>
        public static void HostKey(KeyCode key)
        {
            PressedKeys.Add(key);
        }

        /// <summary>Host: the accelerometer reading (in g).</summary>
        public static void HostAcceleration(Vector3 value)
        {
            acceleration = value;
        }

        internal static void BeginFrame()
        {
            _down = _fingerDown && !_wasDown;
            _up = !_fingerDown && _wasDown;
            _wasDown = _fingerDown;
            KeysThisFrame.Clear();
            KeysThisFrame.UnionWith(PressedKeys);
            PressedKeys.Clear();
            _touchDelta = _finger - _lastFinger;
            _lastFinger = _finger;
        }

        private static Vector2 _touchDelta;

        public static bool GetMouseButton(int button)
        {
            // Only button 0 is ever reported; buttons 1 and 2 always read false here, while Unity
            // reports the right and middle mouse buttons.
            return button == 0 && _wasDown;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && _down;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && _up;
        }

        /// <summary>
        /// A key sent with HostKey reads as down for exactly the one frame after it, and no key has
        /// a held state, unlike Unity, which also tracks keys held across frames through GetKey and
        /// GetKeyUp.
        /// </summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return KeysThisFrame.Contains(key);
        }

        public static int touchCount
        {
            get { return _wasDown || _up ? 1 : 0; }
        }

        public static Touch GetTouch(int index)
        {
            if (index != 0 || touchCount == 0) throw new ArgumentException("Index out of bounds.");
            var phase = _down ? TouchPhase.Began : _up ? TouchPhase.Ended : _touchDelta.sqrMagnitude > 0f ? TouchPhase.Moved : TouchPhase.Stationary;
            return new Touch { fingerId = 0, position = _finger, deltaPosition = _touchDelta, phase = phase };
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Plain fields fixed at 1280x720 unless something assigns them, while Unity's Screen.width
        /// and height are read-only and report the real window.
        /// </summary>
        public static int width = 1280;
        public static int height = 720;
    }

    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42
    }

    public static class Application
    {
        /// <summary>
        /// Both folders default to the working directory and can be assigned, unlike Unity's
        /// read-only paths to the game's data and a per-user writable folder; systemLanguage
        /// likewise stays English instead of following the device.
        /// </summary>
        public static string dataPath = ".";
        public static string persistentDataPath = ".";
        public static SystemLanguage systemLanguage = SystemLanguage.English;
    }

    public static class Debug
    {
        /// <summary>Where the log goes; the host may redirect or silence it.</summary>
        public static TextWriter Output = Console.Out;

        private static void Write(string level, object message)
        {
            if (Output != null) Output.WriteLine(level + message);
        }

        /// <summary>
        /// The context object is ignored; Unity uses it to select that object when the console
        /// entry is clicked in the editor.
        /// </summary>
        public static void Log(object message, Object context = null)
        {
            Write("", message);
        }

        public static void LogWarning(object message, Object context = null)
        {
            Write("Warning: ", message);
        }

        public static void LogError(object message, Object context = null)
        {
            Write("Error: ", message);
        }

        public static void LogException(Exception exception)
        {
            Write("Exception: ", exception);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Log(string.Format(format, args));
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            LogWarning(string.Format(format, args));
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            LogError(string.Format(format, args));
        }

        /// <summary>
        /// DrawLine, DrawRay and Break do nothing here; in Unity they draw in the Scene view and
        /// pause the editor.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }

        public static void Break()
        {
        }
    }

    /// <summary>Player prefs, kept in a JSON file in the persistent data folder.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        internal static void Reset()
        {
            _values = null;
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, object>();
                }
                return _values;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        public static string GetString(string key, string defaultValue = "")
        {
            object v;
            return Values.TryGetValue(key, out v) ? Convert.ToString(v) : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            // Each setter and DeleteKey writes the whole file at once, while Unity keeps changes
            // in memory until Save is called or the application quits.
            Save();
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object v;
            // A value stored under another type is converted, so a string "12" read with GetInt
            // gives 12 and a non-numeric one throws FormatException, where Unity gives the
            // default.
            return Values.TryGetValue(key, out v) ? Convert.ToInt32(v) : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            Save();
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            object v;
            return Values.TryGetValue(key, out v) ? Convert.ToSingle(v) : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }
    }

    /// <summary>Layer names get numbers on first use; the built-in ones keep Unity's numbers.</summary>
    public struct LayerMask
    {
        private static readonly List<string> Names = new List<string>
        {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI"
        };

        public int value;

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int value)
        {
            return new LayerMask { value = value };
        }

        public static int NameToLayer(string layerName)
        {
            var i = Names.IndexOf(layerName);
            if (i >= 0) return i;
            // An unknown name takes the next free number (the first new name gets 6, after UI at
            // 5) until 32 are in use, whereas Unity's NameToLayer gives -1 for any name not
            // defined among the project's layers.
            if (Names.Count >= 32) return -1;
            Names.Add(layerName);
            return Names.Count - 1;
        }

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < Names.Count ? Names[layer] ?? "" : "";
        }

        public static int GetMask(params string[] layerNames)
        {
            var mask = 0;
            foreach (var n in layerNames)
            {
                var i = NameToLayer(n);
                if (i >= 0) mask |= 1 << i;
            }
            return mask;
        }
    }
}
