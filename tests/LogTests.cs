using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FendaRel;
using UnityEngine;
using Xunit;

public class LogTests
{
    [Fact]
    public void LogReportPostsOnlySwitchedOnModules()
    {
        StubServer server = TestHost.StartServer(out string url);
        ConcurrentQueue<NameValueCollection> posts = new ConcurrentQueue<NameValueCollection>();
        // Only requests whose body carries a method field are queued, which keeps the switch
        // request out of the queue.
        server.Received += (path, form) => { if (form["method"] != null) posts.Enqueue(form); };

        LogReporter.SetLogReporterAddress(url);
        LogReporter.GetLogReportSwitch();
        // The switch table loads while frames run; LOGIN maps to 0, so its report is dropped.
        Assert.True(TestHost.RunFramesUntil(() => LogReporter.dicLogSwitch.Count == 4));
        Assert.Equal(0, LogReporter.dicLogSwitch[LOGMODULE.LOGIN]);

        LogReporter.LogReport(LOGMODULE.LOGIN, "not sent");
        LogReporter.LogReport(LOGMODULE.HOTUPDATE, "patched");
        Assert.True(TestHost.RunFramesUntil(() => posts.Count == 1));
        posts.TryDequeue(out NameValueCollection post);
        Assert.Equal("protocols.Start", post["method"]);
        Assert.Equal("HOTUPDATE", post["module"]);
        // The log text is prefixed with its module name in brackets.
        Assert.Equal("[HOTUPDATE]patched", post["log"]);
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, post["deviceid"]);
        // LOGIN's report never arrives, so the queue is empty after the one HOTUPDATE post.
        Assert.Empty(posts);
        server.Stop();
    }

    [Fact]
    public void LogLinesAreRecordedOnlyWhileRecordingIsOn()
    {
        TestHost.Init();
        string recordPath = GameUtils.strPersistentDir + "logRecord.txt";
        // Leftover content from an earlier run, which creating the receiver must remove.
        File.WriteAllText(recordPath, "last run\n");
        List<string> unityLog = new List<string>();
        Application.LogCallback capture = (text, trace, type) => unityLog.Add(type + ":" + text);
        Application.logMessageReceivedThreaded += capture;

        LogReceiver receiver = new LogReceiver();
        Assert.False(File.Exists(recordPath));
        LSLog.Log(LSLogTag.Default, "not recorded");
        LSLog.bLogRecord = true;
        LSLog.Log(LSLogTag.Default, "recorded");
        LSLog.LogErrorFormat("error {0}", 1);
        LSLog.bLogRecord = false;
        Debug.Log("not recorded either");
        receiver.Destroy();
        LSLog.Log(LSLogTag.Default, "detached");
        Application.logMessageReceivedThreaded -= capture;

        // Unity gets every line whether or not recording is on, but nothing logged through LSLog
        // after Destroy.
        Assert.Equal(new[] { "Log:[Default]not recorded", "Log:[Default]recorded", "Error:error 1", "Log:not recorded either" }, unityLog);
        string[] lines = File.ReadAllLines(recordPath);
        Assert.Equal("[Log] [Default]recorded", lines[0]);
        // Each recorded line is followed by a stack-trace line.
        Assert.StartsWith("===>[stackTrace]", lines[1]);
        Assert.Contains("[Error] error 1", lines);
        Assert.DoesNotContain(lines, line => line.Contains("not recorded"));
    }

    [Fact]
    public void LinesLoggedFromManyThreadsAreAllRecorded()
    {
        TestHost.Init();
        LogReceiver receiver = new LogReceiver();
        LSLog.bLogRecord = true;
        // 8 threads times 500 lines makes 4000, and each must land in the file.
        Parallel.For(0, 8, thread => { for (int i = 0; i < 500; i++) Debug.Log("line " + thread); });
        LSLog.bLogRecord = false;
        receiver.Destroy();

        string[] lines = File.ReadAllLines(GameUtils.strPersistentDir + "logRecord.txt");
        Assert.Equal(4000, lines.Count(line => line.StartsWith("[Log] line ")));
    }
}
