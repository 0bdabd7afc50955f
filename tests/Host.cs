using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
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
    /// Starts the stand-in server on a free loopback port and gives its url.
    /// </summary>
    public static StubServer StartServer(out string url)
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        StubServer server = new StubServer(port, Path.Combine(AppContext.BaseDirectory, "logswitch.json"));
        server.Start();
        url = "http://127.0.0.1:" + port + "/";
        return server;
    }

    /// <summary>
    /// Runs frames until done() holds, for at most five seconds.
    /// </summary>
    public static bool RunFramesUntil(Func<bool> done, float frameTime = 1f / 30)
    {
        DateTime end = DateTime.Now.AddSeconds(5);
        while (!done() && DateTime.Now < end)
        {
            UnityEngine.Host.RunFrame(frameTime);
            System.Threading.Thread.Sleep(5);
        }
        return done();
    }
}
