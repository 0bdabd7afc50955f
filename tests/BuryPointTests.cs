using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using FendaRel;
using UnityEngine;
using Xunit;

public class BuryPointTests
{
    /// <summary>
    /// Shared by all facts and never cleared, so facts read only its last entry or compare its
    /// count.
    /// </summary>
    static readonly List<KeyValuePair<string, object>> sdkMessages = new List<KeyValuePair<string, object>>();

    static BuryPointTests()
    {
        TestHost.Init();
        Global.Messenger.AddListener<string, object>(GMsgID.SDK, (name, data) => sdkMessages.Add(new KeyValuePair<string, object>(name, data)));
    }

    /// <summary>
    /// The fields of the last Step, as it hands them to the SDK.
    /// </summary>
    static Dictionary<string, string> LastStepFields()
    {
        // Only the newest message is checked, so the caller must have just made a Step that
        // reached the SDK.
        KeyValuePair<string, object> last = sdkMessages[sdkMessages.Count - 1];
        Assert.Equal("logEvent", last.Key);
        object[] args = (object[])last.Value;
        Assert.Equal("user_device", args[0]);
        // Returns a copy, so the caller holds a dictionary separate from the one inside the
        // message.
        return new Dictionary<string, string>((Dictionary<string, string>)args[1]);
    }

    [Fact]
    public void StepAndGuideStepPostTheirFormsToTheServer()
    {
        StubServer server = TestHost.StartServer(out string url);
        ConcurrentQueue<NameValueCollection> forms = new ConcurrentQueue<NameValueCollection>();
        server.Received += (path, form) => forms.Enqueue(form);
        BuryPointManager manager = BuryPointManager.Instance();
        manager.url = url;

        manager.Step("Login", new Dictionary<string, string> { { "k", "v" } });
        // The post goes out while frames run, so frames are driven until one form arrives or five
        // seconds pass.
        Assert.True(TestHost.RunFramesUntil(() => forms.Count == 1));
        forms.TryDequeue(out NameValueCollection step);
        Assert.Equal("Step.getStep", step["method"]);
        // ltype and desc are found from the step name; the call itself passes only the name and an
        // extra dictionary.
        Assert.Equal("1002", step["ltype"]);
        Assert.Equal("login done", step["desc"]);
        // The dictionary argument arrives as JSON in Ext1.
        Assert.Equal("{\"k\":\"v\"}", step["Ext1"]);
        Assert.Equal("1.0.0", step["localversion"]);
        Assert.Equal("100", step["version_code"]);
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, step["device_id"]);

        manager.GuideStep(7);
        Assert.True(TestHost.RunFramesUntil(() => forms.Count == 1));
        forms.TryDequeue(out NameValueCollection guide);
        Assert.Equal("7", guide["step"]);
        // send_id grows by one per post: a Step with send_id 41 makes the next GuideStep send 42.
        Assert.Equal((int.Parse(step["send_id"]) + 1).ToString(), guide["send_id"]);

        manager.MakeCommonEventData();
        Assert.Equal("setSuperProperties", sdkMessages[sdkMessages.Count - 1].Key);
        // The common data reaches the SDK as setSuperProperties, with platform set to window.
        Assert.Equal("window", ((Dictionary<string, string>)sdkMessages[sdkMessages.Count - 1].Value)["platform"]);
        manager.StepCustomEvent("share", "{\"to\":\"friend\"}");
        Assert.Equal(new object[] { "share", "{\"to\":\"friend\"}" }, (object[])sdkMessages[sdkMessages.Count - 1].Value);
        server.Stop();
    }

    [Fact]
    public void StepArgumentsBecomeExtFields()
    {
        BuryPointManager manager = BuryPointManager.Instance();
        // No server is started here; the asserts read only the SDK message.
        manager.url = "http://127.0.0.1:9/";

        manager.Step("Launch");
        Assert.False(LastStepFields().ContainsKey("Ext1"));

        // Array items fill Ext1, Ext2 in order, skipping nulls: 5 becomes Ext1, null is dropped,
        // "a" becomes Ext2, and no Ext3 appears.
        manager.Step("Launch", new object[] { 5, null, "a" });
        Dictionary<string, string> fields = LastStepFields();
        Assert.Equal("5", fields["Ext1"]);
        Assert.Equal("a", fields["Ext2"]);
        Assert.False(fields.ContainsKey("Ext3"));

        manager.Step("Launch", 42);
        // A single non-dictionary argument is wrapped as a JSON object keyed Ext1, so 42 gives
        // {"Ext1":"42"} inside the Ext1 field.
        Assert.Equal("{\"Ext1\":\"42\"}", LastStepFields()["Ext1"]);

        int count = sdkMessages.Count;
        manager.SetEnable(false);
        manager.Step("Launch");
        manager.SetEnable(true);
        manager.Step("NoSuchStep");
        // Neither a Step while disabled nor an unknown step name adds an SDK message.
        Assert.Equal(count, sdkMessages.Count);
    }

    [Fact]
    public void PlayerModeReadsTheBundleAndSkipsAnEventWithoutMethod()
    {
        string assets = Directory.CreateTempSubdirectory("assets").FullName;
        Directory.CreateDirectory(Path.Combine(assets, "Resources"));
        File.WriteAllText(Path.Combine(assets, "Resources", "config.xml"), "<config><datadir></datadir></config>");
        // Adds an entry without a method to the project's step table by trimming the closing
        // bracket and writing it back after the new object.
        string json = File.ReadAllText("src/gamedata/single/buryPoint.json").TrimEnd().TrimEnd(']')
            + ", {\"name\": \"NoMethod\", \"event_id\": 1004, \"event_desc\": \"no method\"}]";
        string bundle = GameUtils.strPersistentDir + "gamedata/single/burypoint.unity3d";
        Directory.CreateDirectory(Path.GetDirectoryName(bundle));
        // Writes the table as a zip holding buryPoint.json under the persistent folder, where the
        // player-mode manager reads it from.
        using (ZipArchive zip = ZipFile.Open(bundle, ZipArchiveMode.Create))
        using (StreamWriter writer = new StreamWriter(zip.CreateEntry("buryPoint.json").Open()))
            writer.Write(json);

        string dataPath = Application.dataPath;
        // dataPath is swapped only around Init and put back right after, so later code sees the
        // project's src folder again.
        Application.dataPath = assets;
        BuryPointManager manager = new GameObject("player").AddComponent<BuryPointManager>();
        manager.Init();
        Application.dataPath = dataPath;

        List<string> errors = new List<string>();
        Application.LogCallback capture = (text, trace, type) => { if (type == LogType.Error) errors.Add(text); };
        Application.logMessageReceivedThreaded += capture;
        int count = sdkMessages.Count;
        // A step with no method logs one error and sends nothing.
        manager.Step("NoMethod");
        Assert.Equal(count, sdkMessages.Count);
        manager.url = "http://127.0.0.1:9/";
        manager.Step("EnterBattle");
        Application.logMessageReceivedThreaded -= capture;
        Assert.Equal(new[] { "埋点步数不存在:NoMethod" }, errors);
        // EnterBattle still goes out after the bad entry, with ltype 1003 from the table read out
        // of the bundle.
        Assert.Equal("1003", LastStepFields()["ltype"]);
        Object.Destroy(manager.gameObject);
        File.Delete(bundle);
    }
}
