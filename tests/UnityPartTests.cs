/*
 * Checks the frame-driven behaviour of Timer, HttpObject and the native-message bridge. Frames are
 * stepped with Host.RunFrame or TestHost.RunFramesUntil, and each test records the callbacks it
 * receives into a list. The list is then compared with the exact expected order, so an extra,
 * missing or reordered callback fails the test.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using FendaRel;
using UnityEngine;
using Xunit;

public class UnityPartTests
{
    [Fact]
    public void TimerCallsBackOnFramesThenDestroysItself()
    {
        List<int> calls = new List<int>();
        // The true flag makes the timer call back with 0 at once; with 2, the test expects ticks 1
        // and 2 and then no GameObject named "Timer".
        new Timer(0.1f, 2, calls.Add, true);
        Assert.Equal(new List<int> { 0 }, calls);

        // The first frame starts the clock; each later one passes the 0.1 s.
        for (int i = 0; i < 5; i++)
            Host.RunFrame(0.15f);
        Assert.Equal(new List<int> { 0, 1, 2 }, calls);
        Assert.Null(GameObject.Find("Timer"));

        // With -1 and no immediate call, four 0.15 s frames append 1, 2 and 3, since the first
        // frame only starts the clock.
        Timer endless = new Timer(0.1f, -1, calls.Add);
        for (int i = 0; i < 4; i++)
            Host.RunFrame(0.15f);
        Assert.Equal(new List<int> { 0, 1, 2, 1, 2, 3 }, calls);
        endless.Destroy();
        // A whole second after Destroy must add no call, so the count stays at six.
        Host.RunFrame(1);
        Assert.Equal(6, calls.Count);
    }

    /// <summary>
    /// Runs one request until the finish callback fires and returns every callback's label in
    /// order.
    /// </summary>
    static List<string> Drive(string url, float frameTime = 1f / 30)
    {
        List<string> events = new List<string>();
        HttpObject http = new HttpObject(url, o => events.Add("finish"));
        http.OnHttpSucceed = text => events.Add("success:" + text);
        http.OnHttpError = error => events.Add("error");
        http.OnHttpTimeOut = o => events.Add("timeout");
        TestHost.RunFramesUntil(() =>
        {
            http.Update();
            return events.Contains("finish");
        }, frameTime);
        // One more Update after finish must add nothing, which is what lets the assertions demand
        // exactly one outcome.
        http.Update();
        return events;
    }

    [Fact]
    public void HttpObjectEndsInExactlyOneOutcomeThenFinish()
    {
        StubServer server = TestHost.StartServer(out string url);
        Assert.Equal(new[] { "success:ok", "finish" }, Drive(url + "ping"));
        server.Stop();
        Assert.Equal(new[] { "error", "finish" }, Drive(url + "ping"));

        // This listener is never read from, so no response comes; with 16 s frames the request
        // should end in timeout rather than error.
        TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        Assert.Equal(new[] { "timeout", "finish" }, Drive("http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/", 16));
        silent.Stop();
    }

    [Fact]
    public void NativeMessagesReachTheLogAndTheNotchCallback()
    {
        List<string> logs = new List<string>();
        Application.LogCallback capture = (text, trace, type) => logs.Add(type + ":" + text);
        // The threaded log event records each message from the bridge's handlers as "type:text".
        Application.logMessageReceivedThreaded += capture;
        GameObject main = new GameObject("Main");
        GameBrige.Init();
        main.SendMessage("JavaLog", "a");
        main.SendMessage("JavaWarning", "b");
        main.SendMessage("JavaError", "c");
        Application.logMessageReceivedThreaded -= capture;
        Assert.Equal(new[] { "Log:a", "Warning:b", "Error:c" }, logs);

        List<bool> results = new List<bool>();
        NotchAdaptMgr notch = main.AddComponent<NotchAdaptMgr>();
        notch.CheckNotch(results.Add);
        main.SendMessage("OnNotchAdapt", "100");
        main.SendMessage("OnNotchAdaptByPixels", "1800|80");
        main.SendMessage("OnNotchAdaptByPixels", "1900|80");
        notch.SetFullScreen(true);
        notch.SetForceFullScreen(true);
        notch.SetFullScreen(false);
        // The four results come from the notch messages and full-screen switches above, in the
        // order they were sent.
        Assert.Equal(new[] { false, false, true, true }, results);

        GameObject mask = new GameObject("ui_BgMask");
        GameObject parent = null;
        // Each new object becomes the parent of the previous one, giving the chain ui_root,
        // Camera, GameUIRoot, ui_BgMask.
        foreach (string name in new[] { "GameUIRoot", "Camera", "ui_root" })
        {
            GameObject go = new GameObject(name);
            (parent ?? mask).transform.SetParent(go.transform);
            parent = go;
        }
        notch.HideBgMask();
        Assert.False(mask.activeSelf);
        notch.ShowBgMask();
        Assert.True(mask.activeSelf);
        // Destroying ui_root, the top of the chain, also removes the mask below it.
        Object.Destroy(parent);
        Object.Destroy(main);
    }
}
