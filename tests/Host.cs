using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays Unity's part for the tests: the project root as the working folder, src/ as Assets and a
/// fresh persistent folder.
/// </summary>
static class TestHost
{
    public static readonly string Root;

    static TestHost()
    {
        string dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "src", "Assembly-CSharp.csproj")))
            dir = Path.GetDirectoryName(dir);
        Root = dir;
        Directory.SetCurrentDirectory(Root);
        Application.dataPath = Path.Combine(Root, "src");
        Application.persistentDataPath = Directory.CreateTempSubdirectory("persistent").FullName;
    }

    public static void Init() { }

    /// <summary>
    /// Runs frames until done() holds, for at most five seconds.
    /// </summary>
    public static bool RunFramesUntil(Func<bool> done)
    {
        DateTime end = DateTime.Now.AddSeconds(5);
        while (!done() && DateTime.Now < end)
        {
            UnityEngine.Host.RunFrame();
            System.Threading.Thread.Sleep(5);
        }
        return done();
    }
}
