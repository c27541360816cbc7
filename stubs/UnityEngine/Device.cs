// Stand-in for the Unity engine: screen, application paths and settings, touch input and file reads through WWW.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum SystemLanguage { English, Japanese, ChineseSimplified, ChineseTraditional, Unknown }

    public static class Screen
    {
        public static int width { get; set; } = 640; // host side
        public static int height { get; set; } = 1136; // host side
    }

    public static class Application
    {
        public static string dataPath { get; set; } = "Assets"; // host side
        public static string persistentDataPath { get; set; } = "."; // host side
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English; // host side
        public static string streamingAssetsPath => dataPath + "/StreamingAssets";
        public static string version => "1.0";
        public static int targetFrameRate { get; set; } = -1;
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    public static class SystemInfo
    {
        public static string operatingSystem => Environment.OSVersion.ToString();
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public enum TouchPhase { Began = 0, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public TouchPhase phase;
        public Vector2 position;
    }

    public static class Input
    {
        static readonly List<Vector2> queued = new List<Vector2>();
        static Touch[] current = new Touch[0];

        public static bool multiTouchEnabled { get; set; } = true;
        public static Touch[] touches => (Touch[])current.Clone();
        public static int touchCount => current.Length;
        public static Touch GetTouch(int index) => current[index];

        // host side: a finger touches this screen point (origin bottom-left) in the next frame.
        public static void QueueTouch(Vector2 position) => queued.Add(position);

        internal static void BeginFrame()
        {
            current = new Touch[queued.Count];
            for (int i = 0; i < current.Length; i++) current[i] = new Touch { fingerId = i, phase = TouchPhase.Began, position = queued[i] };
            queued.Clear();
        }

        internal static void EndFrame() => current = new Touch[0];
    }

    // Reads local files at once; the Android form jar:file://<dataPath>!/assets/<name> reads StreamingAssets/<name>.
    public class WWW : IDisposable
    {
        public string text { get; }
        public bool isDone => true;

        public WWW(string url)
        {
            string path = url;
            int jar = url.IndexOf("!/assets/", StringComparison.Ordinal);
            if (url.StartsWith("jar:") && jar >= 0) path = Application.streamingAssetsPath + "/" + url.Substring(jar + 9);
            else if (url.StartsWith("file://")) path = url.Substring(7);
            text = File.Exists(path) ? File.ReadAllText(path) : "";
        }

        /// <summary>The file is read whole at once, so there is nothing left to release.</summary>
        public void Dispose() { }
    }
}
