using System;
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
    }
}
