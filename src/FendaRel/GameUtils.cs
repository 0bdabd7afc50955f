/*
 * Resolves platform-specific resource directories, picks between the persistent and the streaming
 * copy of a file, reads text from disk or Resources, reports network reachability and Unix
 * timestamps, and logs to both Unity and iOSPlugin.NSLog. strStreamingAssetsDir and
 * strPersistentDir are recomputed on every read. SetStreamingAssetPath stores an override that
 * only the Android branch of strStreamingAssetsDir uses. GetResourcePath appends the relative path
 * directly to these directory strings, so each must end with a slash.
 */
using System;
using System.Diagnostics;
using System.IO;
using FendaRel;
using UnityEngine;

namespace FendaRel
{
    public enum NetworkType
    {
        NetworkNo,
        NetworkYunying,
        NetworkWifi,
        NetworkUnKnow
    }

    public class GameUtils
    {
        /// <summary>
        /// Null or empty means no override; SetStreamingAssetPath sets it and only the Android
        /// branch below reads it.
        /// </summary>
        private static string customStreamingAsset = null;
        /// <summary>
        /// unity内资源的Streaming根目录
        /// </summary>
        public static string strStreamingAssetsDir
        {
            get
            {
                string path;

                switch (Application.platform)
                {
                    case RuntimePlatform.IPhonePlayer:
                        path = Application.streamingAssetsPath + "/";
                        break;
                    case RuntimePlatform.Android:
                        path = Application.streamingAssetsPath + "/";
                        // The override replaces the whole path as given, so it must carry its own
                        // trailing slash for GetResourcePath to build valid paths.
                        if (!string.IsNullOrEmpty(customStreamingAsset))
                        {
                            path = customStreamingAsset;
                        }

                        break;
                    default:
                        path = Application.streamingAssetsPath + "/";
                        break;
                }

                return path;
            }
        }

        /// <summary>
        /// unity内资源的Persistent根目录
        /// </summary>
        public static string strPersistentDir
        {
            get
            {
                string path;

                switch (Application.platform)
                {
                    case RuntimePlatform.IPhonePlayer:
                        path = Application.persistentDataPath + "/";
                        break;
                    case RuntimePlatform.Android:
                        path = Application.persistentDataPath + "/";
                        break;
                    case RuntimePlatform.WindowsPlayer:
                        path = Application.persistentDataPath + "/";
                        break;
                    // Other platforms, the editors included, use a StreamingAssets subfolder under
                    // persistentDataPath. The folder is created on the first read, so this getter
                    // can touch the disk.
                    default:
                        path = Application.persistentDataPath + "/StreamingAssets/";
                        if (!Directory.Exists(path))
                        {
                            Directory.CreateDirectory(path);
                            LSLog.Log(LSLogTag.Default, "strPersistentDir not exist CreateDirectory dir:" + path);
                        }

                        break;
                }

                return path;
            }
        }

        public static void SetStreamingAssetPath(string path)
        {
            customStreamingAsset = path;
        }

        /// <summary>
        /// A file in the persistent directory shadows the streaming one with the same relative
        /// path. For example, "cfg/a.txt" resolves under strPersistentDir when that file exists
        /// there, and otherwise under strStreamingAssetsDir. Only the persistent copy is checked,
        /// so the streaming result is returned without knowing whether it exists.
        /// </summary>
        public static string GetResourcePath(string path)
        {
            string resultPath = null;

            if (File.Exists(strPersistentDir + path))
            {
                resultPath = strPersistentDir + path;
            }
            else
            {
                resultPath = strStreamingAssetsDir + path;
            }

            return resultPath;
        }

        /// <summary>
        /// Reads the whole file as one string; a missing file makes the StreamReader constructor
        /// throw.
        /// </summary>
        public static string ReadStreamFile(string path)
        {
            StreamReader reader = new StreamReader(path);
            string str = reader.ReadToEnd();
            reader.Close();
            return str;
        }

        /// <summary>
        /// Returns null when Resources.Load finds nothing; otherwise returns the asset's ToString()
        /// result, then unloads the asset.
        /// </summary>
        public static string ReadResourceText(string fileName)
        {
            string str = null;
            UnityEngine.Object obj = Resources.Load(fileName);
            if (obj != null)
            {
                str = obj.ToString();
                Resources.UnloadAsset(obj);
            }

            return str;
        }

        static public NetworkType curNetworkType
        {
            get
            {
                // Carrier data maps to NetworkYunying and local area network to NetworkWifi; any
                // other reachability value gives NetworkUnKnow.
                if (UnityEngine.Application.internetReachability == NetworkReachability.NotReachable)
                    return NetworkType.NetworkNo;
                else if (UnityEngine.Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
                    return NetworkType.NetworkYunying;
                else if (UnityEngine.Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
                    return NetworkType.NetworkWifi;
                else
                    return NetworkType.NetworkUnKnow;
            }
        }

        public static long ClientTimeStamp
        {
            get { return GetTimeStamp(DateTime.Now); }
        }

        /// <summary>
        /// Returns whole seconds since the Unix epoch, truncated by the cast. For example, a time
        /// whose UTC value is 90.7 seconds past the epoch gives 90.
        /// </summary>
        public static long GetTimeStamp(DateTime time)
        {
            return (long) (time.ToUniversalTime().Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
        }

        static public void Log(string str)
        {
            UnityEngine.Debug.Log(str);
            iOSPlugin.NSLog(str);
        }
    }
}
