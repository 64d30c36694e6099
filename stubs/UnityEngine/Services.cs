// Stand-in for the Unity engine (UnityEngine.Debug, Time, Application, RuntimePlatform, Screen,
// SleepTimeout, Input, KeyCode, LogType, SerializeField, HideInInspector, RequireComponent).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    /// <summary>Writes to standard output.</summary>
    public static class Debug
    {
        /// <summary>
        /// Always true here, unlike Unity, where it is false in a non-development player build.
        /// </summary>
        public static bool isDebugBuild
        {
            get { return true; }
        }

        public static void Log(object message)
        {
            Write(LogType.Log, message);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message);
        }

        public static void Assert(bool condition)
        {
            if (!condition)
            {
                Write(LogType.Assert, "Assertion failed");
            }
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception);
        }

        /// <summary>Prints the message, then raises Application.logMessageReceived.</summary>
        private static void Write(LogType type, object message)
        {
            Console.WriteLine(type == LogType.Log ? "" + message : type + ": " + message);
            Application.RaiseLogMessageReceived("" + message, type == LogType.Log ? "" : Environment.StackTrace, type);
        }
    }

    /// <summary>Game time from EngineLoop's fixed step.</summary>
    public static class Time
    {
        public static float time { get; internal set; }

        public static float deltaTime { get; internal set; } = EngineLoop.Step;
    }

    public enum RuntimePlatform
    {
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>Raised for every Debug.Log, LogWarning, LogError, LogException and failed Assert.</summary>
        public static event LogCallback logMessageReceived;

        internal static void RaiseLogMessageReceived(string condition, string stackTrace, LogType type)
        {
            var handler = logMessageReceived;
            if (handler != null)
            {
                handler(condition, stackTrace, type);
            }
        }

        /// <summary>From the setting GAME_PLATFORM (a RuntimePlatform name), Android when unset.</summary>
        public static RuntimePlatform platform
        {
            get
            {
                var setting = Environment.GetEnvironmentVariable("GAME_PLATFORM");
                return string.IsNullOrEmpty(setting) ? RuntimePlatform.Android : (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), setting, true);
            }
        }

        public static string identifier
        {
            get { return "net.velderen.heroesofelements"; }
        }

        /// <summary>
        /// Only prints the address, where Unity opens it in the device's browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    /// <summary>A fixed 1080 x 1920 screen.</summary>
    public static class Screen
    {
        private static int _sleepTimeout = SleepTimeout.SystemSetting;

        public static int width
        {
            get { return 1080; }
        }

        public static int height
        {
            get { return 1920; }
        }

        /// <summary>Prints each change, as the device would apply it.</summary>
        public static int sleepTimeout
        {
            get { return _sleepTimeout; }
            set
            {
                _sleepTimeout = value;
                Console.WriteLine("Screen.sleepTimeout = " + (value == SleepTimeout.NeverSleep ? "NeverSleep" : value == SleepTimeout.SystemSetting ? "SystemSetting" : value.ToString()));
            }
        }
    }

    public enum KeyCode
    {
        D = 100,
        RightControl = 305,
        LeftControl = 306
    }

    /// <summary>Answers from the keys the player pressed (EngineLoop.PressKeys): down for one frame.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> Queued = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();

        /// <summary>
        /// Gives the same answer as GetKeyDown: a key counts only in the frame after it was
        /// pressed. In Unity, GetKey stays true for as long as the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key)
        {
            return Down.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return Down.Contains(key);
        }

        internal static void Press(KeyCode[] keys)
        {
            Queued.UnionWith(keys);
        }

        internal static void Reset()
        {
            Queued.Clear();
            Down.Clear();
        }

        /// <summary>Keys pressed between frames are down during the next frame only.</summary>
        internal static void BeginFrame()
        {
            Down.Clear();
            Down.UnionWith(Queued);
            Queued.Clear();
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    /// <summary>AddComponent adds the required component first when the object lacks it.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }
}
