using System;
using System.Collections.Generic;
using System.IO;
using FendaRel;
using UnityEngine;

/// <summary>
/// Plays Unity's part for the game's scripts, and no more. Run from the project root.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Application.dataPath = Path.GetFullPath("src");
        Application.persistentDataPath = Path.GetFullPath("example/persistent");

        new GameObject("Main");
        GameBrige.Init();
        // As native code's UnitySendMessage("Main", "JavaLog", ...) delivers it.
        GameObject.Find("Main").SendMessage("JavaLog", "hello from native code");

        new Timer(0.1f, 3, counter => Console.WriteLine("timer call " + counter + " at " + Time.time.ToString("0.000") + " s"), true);
        for (int frame = 0; frame < 15; frame++)
            Host.RunFrame();

        // Bury-point tracking, posting to the server whose url is the first argument.
        BuryPointManager buryPoint = BuryPointManager.Instance();
        buryPoint.url = args[0];
        buryPoint.Step("Login", new Dictionary<string, string> { { "server", "s1" } });
        buryPoint.GuideStep(1);
        for (int frame = 0; Host.RunFrame() > 0 && frame < 300; frame++)
            System.Threading.Thread.Sleep(10);
        Console.WriteLine("bury-point posts done");
        buryPoint.Destroy();

        // Local log capture, then one line reported to the log-report server.
        LogReceiver logReceiver = new LogReceiver();
        LSLog.bLogRecord = true;
        LSLog.Log(LSLogTag.Default, "log capture on");
        LogReporter.SetLogReporterAddress(args[0]);
        LogReporter.GetLogReportSwitch();
        for (int frame = 0; LogReporter.dicLogSwitch.Count < 4 && frame < 300; frame++)
            System.Threading.Thread.Sleep(10);
        LogReporter.LogReport(LOGMODULE.HOTUPDATE, "hot update finished");
        System.Threading.Thread.Sleep(500);
        logReceiver.Destroy();
        Console.WriteLine("recorded log: " + GameUtils.strPersistentDir + "logRecord.txt");
    }
}
