// Stand-in for the Unity engine (Application, Screen, settings enums), not Unity: a 720x1280 touch-screen Linux player.
namespace UnityEngine
{
    public enum RuntimePlatform { Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        internal static readonly string defaultPersistentDataPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), ".config", "unity3d", "FenvaNix");
        public static string persistentDataPath { get; internal set; } = defaultPersistentDataPath;
        public static string streamingAssetsPath => StandIn.streamingAssetsPath;
        public static string version => "1.0.0";
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isMobilePlatform => false;
        public static NetworkReachability internetReachability => NetworkReachability.NotReachable;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// Unity opens the URL with the system's handler; this only logs it and keeps it for the
        /// host's show command.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL " + url);
            StandIn.lastOpenedURL = url;
        }
    }

    public static class Screen
    {
        public static int width => 720;
        public static int height => 1280;
    }

    public static class QualitySettings
    {
        /// <summary>
        /// Unity lets vSyncCount be set; here it is read-only and 0.
        /// </summary>
        public static int vSyncCount { get; }
    }
}
