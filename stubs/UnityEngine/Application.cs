// Stand-in for Unity's Application (paths from the environment, a Linux player, no browser) and Debug (prints to standard output).
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// These enums keep only a few of Unity's members, so their numeric values differ from Unity's.
    /// </summary>
    public enum RuntimePlatform
    {
        OSXPlayer,
        WindowsPlayer,
        LinuxPlayer
    }

    public enum SystemLanguage
    {
        English
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                return string.IsNullOrEmpty(path) ? Path.Combine(Directory.GetCurrentDirectory(), "data") : path;
            }
        }

        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isMobilePlatform => false;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static string productName => "Game";
        public static string identifier => "com.example.game";
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        /// <summary>
        /// Only prints the link; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    public static class Debug
    {
        // A development player when UNITY_DEVELOPMENT_BUILD=1.
        public static bool isDebugBuild => Environment.GetEnvironmentVariable("UNITY_DEVELOPMENT_BUILD") == "1";

        /// <summary>
        /// Writes to standard output without the stack trace that Unity's log adds.
        /// </summary>
        public static void Log(object message) => Console.WriteLine(message ?? "Null");

        public static void LogWarning(object message) => Console.WriteLine("Warning: " + (message ?? "Null"));

        public static void LogError(object message) => Console.WriteLine("Error: " + (message ?? "Null"));

        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }
}
