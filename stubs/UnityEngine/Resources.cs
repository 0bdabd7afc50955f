// Stand-in for the Unity engine, not Unity itself: assets, bundles, saved preferences, device,
// screen, time, colour and assertions, as the game's scripts call them.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; private set; }

        public TextAsset(string text)
        {
            this.text = text;
        }

        public override string ToString()
        {
            return text;
        }
    }

    public static class Resources
    {
        /// <summary>
        /// Reads dataPath/Resources/&lt;path&gt;.&lt;any extension&gt; as a TextAsset; null when absent.
        /// </summary>
        public static Object Load(string path)
        {
            string dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path));
            if (!Directory.Exists(dir))
                return null;
            // Each match becomes a TextAsset holding the file's text, whatever the file holds,
            // whereas Unity returns the imported asset of its real type.
            foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(file) == Path.GetFileName(path))
                    return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }

        /// <summary>
        /// Does nothing here, whereas Unity frees the asset.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
        }
    }

    /// <summary>
    /// A bundle file is a zip archive whose entries are the named assets.
    /// </summary>
    public class AssetBundle : Object
    {
        ZipArchive archive;

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
                return null;
            return new AssetBundle { archive = ZipFile.OpenRead(path), name = Path.GetFileName(path) };
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            foreach (ZipArchiveEntry entry in archive.Entries)
            {
                if (string.Equals(entry.FullName, name, StringComparison.OrdinalIgnoreCase))
                {
                    using (StreamReader reader = new StreamReader(entry.Open()))
                        return new TextAsset(reader.ReadToEnd()) { name = name } as T;
                }
            }
            return null;
        }

        /// <summary>
        /// The flag is ignored, so assets that were already loaded stay usable, whereas Unity
        /// destroys them when the flag is true.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            archive.Dispose();
        }
    }

    /// <summary>
    /// Kept for the run.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();

        public static bool HasKey(string key) { return prefs.ContainsKey(key); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return prefs.TryGetValue(key, out object value) && value is int ? (int)value : defaultValue;
        }

        public static void SetInt(string key, int value) { prefs[key] = value; }

        public static string GetString(string key, string defaultValue = "")
        {
            return prefs.TryGetValue(key, out object value) && value is string ? (string)value : defaultValue;
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get { return File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName; }
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;

        public static int height { get; set; } = 1080;
    }

    public static class Time
    {
        public static float time { get; internal set; }

        /// <summary>
        /// The last frame's length, already multiplied by timeScale.
        /// </summary>
        public static float deltaTime { get; internal set; }

        public static float timeScale { get; set; } = 1;
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static bool raiseExceptions;
    }

    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage)
            : base(userMessage == null ? message : userMessage + "\n" + message)
        {
        }
    }
}
