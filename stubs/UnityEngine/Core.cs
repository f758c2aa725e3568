// Stand-in for the Unity engine: logging, application, time, screen, input and random, as far as
// the game's scripts use them. The settable paths, platform and screen size are for the host.
using System;
using System.Collections.Concurrent;
using System.IO;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public enum RuntimePlatform { LinuxPlayer, IPhonePlayer }

    public enum KeyCode { Mouse0 = 323 }

    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }

        static void Write(LogType type, object message)
        {
            string condition = message == null ? "Null" : message.ToString();
            Console.WriteLine("[" + type + "] " + condition);
            Application.Raise(condition, new System.Diagnostics.StackTrace(2, true).ToString(), type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static string persistentDataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "PersistentData");
        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        /// <summary>
        /// Only sets the flag that the host's frame loop reads, unlike Unity, where Quit ends the
        /// player.
        /// </summary>
        public static void Quit()
        {
            EngineLoop.QuitRequested = true;
        }

        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Input
    {
        static readonly ConcurrentQueue<Vector3> clicks = new ConcurrentQueue<Vector3>();
        static bool released;

        public static Vector3 mousePosition { get; private set; }

        /// <summary>
        /// Only Mouse0 can report a release, true on the frame after a queued click; any other key
        /// always gives false here, unlike Unity.
        /// </summary>
        public static bool GetKeyUp(KeyCode key)
        {
            return key == KeyCode.Mouse0 && released;
        }

        // For the host: a left click at a screen pixel (origin bottom left), released next frame.
        public static void QueueClick(float x, float y)
        {
            clicks.Enqueue(new Vector3(x, y, 0));
        }

        internal static void BeginFrame()
        {
            released = clicks.TryDequeue(out Vector3 point);
            if (released)
                mousePosition = point;
        }
    }

    public static class Random
    {
        static readonly System.Random generator = new System.Random();

        public static int Range(int min, int max)
        {
            return min < max ? generator.Next(min, max) : min;
        }
    }

    public static class Mathf
    {
        public static float Max(float a, float b) { return Math.Max(a, b); }
        public static float Min(float a, float b) { return Math.Min(a, b); }
        public static float Clamp(float value, float min, float max) { return Math.Min(Math.Max(value, min), max); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }
}
