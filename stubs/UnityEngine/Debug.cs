// Stand-in for the Unity engine, not Unity itself: logging and the application settings that the
// game's scripts read. The host may set every setting.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net.NetworkInformation;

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

    public class Logger
    {
        public void Log(LogType logType, object message)
        {
            Debug.Write(logType, message);
        }
    }

    public static class Debug
    {
        public static readonly Logger unityLogger = new Logger();

        public static void Log(object message) { Write(LogType.Log, message); }

        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }

        public static void LogWarning(object message) { Write(LogType.Warning, message); }

        public static void LogError(object message) { Write(LogType.Error, message); }

        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message);
        }

        /// <summary>
        /// Writes the line to the console and hands it, with its stack trace, to
        /// Application.logMessageReceivedThreaded.
        /// </summary>
        internal static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            (type == LogType.Log ? Console.Out : Console.Error).WriteLine("[" + type + "] " + text);
            Application.RaiseLog(text, new StackTrace(2, true).ToString(), type);
        }
    }

    public enum RuntimePlatform
    {
        WindowsPlayer,
        IPhonePlayer,
        Android,
        LinuxPlayer
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum SystemLanguage
    {
        Chinese,
        English,
        ChineseSimplified,
        ChineseTraditional,
        Unknown
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceivedThreaded;

        /// <summary>
        /// The Assets folder, the one that holds Resources/: here src/ under the project root.
        /// </summary>
        public static string dataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "src");

        public static string streamingAssetsPath
        {
            get { return dataPath + "/StreamingAssets"; }
        }

        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-persistent");

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        /// <summary>
        /// Checked once when the class loads and then kept, unlike Unity, whose read-only property
        /// reflects the current network on every read.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } =
            NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

        public static SystemLanguage systemLanguage { get; set; } = LanguageOf(CultureInfo.CurrentUICulture);

        static SystemLanguage LanguageOf(CultureInfo culture)
        {
            if (culture.Name.StartsWith("zh-Hans") || culture.Name == "zh-CN")
                return SystemLanguage.ChineseSimplified;
            if (culture.Name.StartsWith("zh-Hant") || culture.Name == "zh-TW" || culture.Name == "zh-HK")
                return SystemLanguage.ChineseTraditional;
            if (culture.TwoLetterISOLanguageName == "zh")
                return SystemLanguage.Chinese;
            // Any language other than Chinese or English gives Unknown here, whereas Unity's enum
            // has members for many more languages.
            return culture.TwoLetterISOLanguageName == "en" ? SystemLanguage.English : SystemLanguage.Unknown;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handlers = logMessageReceivedThreaded;
            if (handlers != null)
                handlers(condition, stackTrace, type);
        }

        public static void Quit()
        {
            // Ends the process at once, without the OnApplicationQuit messages that Unity sends to
            // behaviours before quitting.
            Environment.Exit(0);
        }
    }
}
