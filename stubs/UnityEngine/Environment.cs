// Stand-in for the Unity engine (UnityEngine): Time, Screen, Application, QualitySettings, Debug and Caching.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    // Time is simulated: EngineHost.Frame advances it, realtimeSinceStartup included (by the unscaled delta).
    public static class Time
    {
        private static float _deltaTime;

        public static float time { get; private set; }
        public static float deltaTime => EngineHost.InFixedStep ? fixedDeltaTime : _deltaTime;
        /// <summary>
        /// Returns the current deltaTime unchanged, unlike Unity, which smooths it over recent
        /// frames.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            _deltaTime = dt * timeScale;
            time += _deltaTime;
            realtimeSinceStartup += dt;
        }

        internal static void ResetTime()
        {
            time = unscaledDeltaTime = _deltaTime = realtimeSinceStartup = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static float dpi { get; set; } = 420f;

        public static Resolution currentResolution => new Resolution { width = width, height = height };

        /// <summary>
        /// The fullscreen argument is ignored and only the two sizes are stored, unlike Unity,
        /// which also switches the fullscreen mode.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }

        internal static void ResetScreen() => SetResolution(1080, 1920, true);
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        private static string _persistentDataPath;

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static string version { get; set; } = "1.0";
        public static string productName { get; set; } = "Game";
        /// <summary>
        /// Always true in this stub, unlike Unity, which gives false in the editor outside Play
        /// mode.
        /// </summary>
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static readonly List<string> OpenedUrls = new List<string>();
        // The link the app was opened with, set by the host; empty when none.
        public static string absoluteURL { get; set; } = "";
        public static bool QuitRequested { get; private set; }

        // Base dir: env GAME_DATA_DIR, else a folder under the user's local app data (or temp).
        public static string persistentDataPath
        {
            get
            {
                if (_persistentDataPath != null) return _persistentDataPath;
                var baseDir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(baseDir))
                {
                    var local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    baseDir = Path.Combine(string.IsNullOrEmpty(local) ? Path.GetTempPath() : local, productName);
                }
                Directory.CreateDirectory(baseDir);
                return _persistentDataPath = baseDir;
            }
        }

        public static string temporaryCachePath
        {
            get
            {
                var path = Path.Combine(persistentDataPath, "cache");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// The URL is only appended to OpenedUrls, unlike Unity, which hands it to the browser or
        /// the app registered for it.
        /// </summary>
        public static void OpenURL(string url) => OpenedUrls.Add(url);

        /// <summary>
        /// Only sets QuitRequested and the program keeps running, unlike a Unity player, which
        /// shuts down.
        /// </summary>
        public static void Quit() => QuitRequested = true;

        // The device's id is a GUID made once per run; it is answered on the next frame, on mobile platforms only.
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            if (platform != RuntimePlatform.Android && platform != RuntimePlatform.IPhonePlayer) return false;
            EngineHost.NextFrame.Add(() => delegateMethod(AdvertisingId, true, null));
            return true;
        }

        private static readonly string AdvertisingId = Guid.NewGuid().ToString();

        internal static void ResetApplication()
        {
            OpenedUrls.Clear();
            absoluteURL = "";
            QuitRequested = false;
            platform = RuntimePlatform.Android;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            _persistentDataPath = null;
        }
    }

    // Console output (one line per entry) plus the Logs list for tests.
    public static class Debug
    {
        public static readonly List<string> Logs = new List<string>();

        /// <summary>
        /// Fixed at false, unlike Unity, which gives true in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild => false;

        public static void Log(object message) => Write("Log", message);

        public static void LogWarning(object message) => Write("Warning", message);

        public static void LogError(object message) => Write("Error", message);

        public static void LogException(Exception exception) => Write("Exception", exception.GetType().Name + ": " + exception.Message + " " + exception.StackTrace?.Replace(Environment.NewLine, " | "));

        private static void Write(string level, object message)
        {
            var line = "[" + level + "] " + (message ?? "Null").ToString().Replace("\r", " ").Replace("\n", " ");
            lock (Logs)
            {
                Logs.Add(line);
            }
            Console.WriteLine(line);
        }
    }

    // Nothing is kept in Unity's asset-bundle cache here (WWW downloads are never cached).
    public static class Caching
    {
        public static bool ready => true;

        public static bool IsVersionCached(string url, int version) => false;
    }
}
