/*
 * Gathers device, version and player fields and posts them as HTTP forms for named tracking steps
 * defined by a JSON array loaded at startup. Instance builds one hidden component and runs Init,
 * which parses the region code, sets placeholder fields, reads the app version, then loads the
 * step table from disk or from an asset bundle. Step lets MakePostData fill the shared
 * dictPostData, adds extra arguments, posts the form through a coroutine and forwards the fields
 * to the SDK messenger. GuideStep posts a fixed field set, sharing the send counter and the
 * strictly rising timestamp.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using LitJson;
using UnityEngine;
using FendaRel;
using System.Xml;
using UnityEngine.Networking;
using UnityEngine.Assertions;
using System.Collections;


public class BuryPointManager : MonoBehaviour
{


    /// <summary>
    /// Shared by Step and GuideStep and incremented before each send, so the first send carries
    /// send_id 1; a Step for an unknown name still uses up a number.
    /// </summary>
    static int mSendIndex = 0;
    static string buryPointVersion = "1.2.0";

    /// <summary>
    /// Set only by Instance; Unity's null comparison also treats a destroyed component as null, so
    /// Instance would then build a new one.
    /// </summary>
    private static BuryPointManager m_Instance;

    /// <summary>
    /// These fields are filled by ParseRegin from fixed-width digits; they stay 0 when the language
    /// resource is missing or empty.
    /// </summary>
    public int nNation;
    public int nPlatform;
    public int nRegion;
    public int nReserve;

    public int nGameID;

    private BuryPointManager()
    {

    }


    /// <summary>
    /// Backing value for url; a non-empty value assigned here or through the setter is used as is,
    /// and an empty one is replaced on the next read.
    /// </summary>
    public string _url;
    public string url
    {
        // The host is picked from nNation on the first read and then cached, so nNation must
        // already be parsed (Init runs ParseRegin first) and later changes to nNation have no
        // effect. Nation 3 and nation 5 each get their own host; every other value, including an
        // unparsed 0, gets the default host.
        get
        {
            if (string.IsNullOrEmpty(_url))
            {
                if (nNation == 3)
                {
                    _url = "https://newdevice.tw.example/";
                }
                else if (nNation == 5)
                {
                    _url = "https://newdevice.asia.example/";
                }
                else
                {
                    _url = "http://newdevice.example:8005/";
                }
            }

            return _url;
        }

        set
        {
            _url = value;
        }
    }



    public string strMethod { get; set; }

    public string strPlatform { get; set; }

    public string strChannelId { get; set; }

    public string strIsNewPassPort { get; set; }

    public string strPlayerId { get; set; }

    public string strUUId { get; set; }

    public string strDeviceId { get; set; }

    public string strGid { get; set; }

    public string strTDID
    {
        get; set;
    }


    public string strHDID
    {
        get; set;
    }
    public string strIDFA
    {
        get; set;
    }
    public string strLocalVersion
    {
        get; set;
    }
    public string strLocalVersionCode
    {
        get; set;
    }

    public string strUpdateVersion
    {
        get; set;
    }

    public string strUpdateVersionCode
    {
        get; set;
    }
    public string strAFID
    {
        get; set;
    }

    public int timeStamp
    {
        get; set;
    }

    public string strPhoneBrand
    {
        get; set;
    }

    public string strPhoneMaker
    {
        get; set;
    }

    public string strPhoneModel
    {
        get; set;
    }

    public string strPhoneVersion
    {
        get; set;
    }

    public string strPhoneLanguage
    {
        get; set;
    }

    public string strCPUModel
    {
        get; set;
    }

    public string strGPUModel
    {
        get; set;
    }

    public string strDeviceLevel
    {
        get; set;

    }

    public string strQualityPlane
    {
        get; set;
    }

    public string strQualityScore
    {
        get; set;
    }

    public string strQualityLevel
    {
        get; set;
    }

    /// <summary>
    /// Lazily creates a GameObject carrying this component and runs Init on it before the first
    /// return; later calls reuse it.
    /// </summary>
    public static BuryPointManager Instance()
    {
        if (m_Instance == null)
        {
            m_Instance = new GameObject("BuryPointManager").AddComponent<BuryPointManager>();
            m_Instance.Init();
        }
        return m_Instance;
    }


    /// <summary>
    /// Closes only the two log writers; the GameObject and the step table are left in place, and
    /// later Step calls simply skip file logging.
    /// </summary>
    public void Destroy()
    {
        if (m_StepWriter != null)
        {
            m_StepWriter.Close();
            m_StepWriter = null;
        }

        if (m_DetailWrite != null)
        {
            m_DetailWrite.Close();
            m_DetailWrite = null;
        }

    }

    /// <summary>
    /// Opened by Init only when m_bLogFile is true; Step writes the one-line summary to the first
    /// and the full field dump to the second.
    /// </summary>
    StreamWriter m_StepWriter;
    StreamWriter m_DetailWrite;


    /// <summary>
    /// Cleared by Init when the step bundle cannot be loaded and by SetEnable; while false, Step
    /// and GuideStep return before touching the send counter.
    /// </summary>
    bool m_bEnable = true;
    bool m_bLogFile = false; // 记录发送的埋点到txt文件


    /// <summary>
    /// Order matters: ParseRegin sets nNation before any url read, InitRegularArgs writes defaults,
    /// and ParseVersion must come after it because it overwrites the default local version fields.
    /// </summary>
    public void Init()
    {

        if (m_bLogFile)
        {
            // Both files sit next to the Assets folder, found by stripping that name from
            // Application.dataPath; StreamWriter truncates any existing file.
            m_StepWriter = new StreamWriter(Application.dataPath.Replace("Assets", "") + "buryPointStep.txt");
            m_DetailWrite = new StreamWriter(Application.dataPath.Replace("Assets", "") + "buryPointDetail.txt");
        }

        // Clearing first means a repeated Init rebuilds the table instead of keeping stale
        // entries.
        dictBuryPointEvnts.Clear();

        /*-----------------------------运营商信息------------------------------*/
        /*             3 003 01 0395 0001 01                                    */
        /*         nNation Language Platform Region Reserve GameID               */
        /*---------------------------------end ------------------------------*/
        ParseRegin();

        InitRegularArgs();

        ParseVersion();


        string dataDir = "";

        // 1.1 从配置文件中解析游戏数据的目录
        {
            // The config resource must exist, and when it has a config root that root must contain
            // a datadir element for the InnerText read to succeed.
            TextAsset ta = Resources.Load("config") as TextAsset;

            string configXml = ta.text;

            // The text was already copied to a string, so the asset can be released before
            // parsing.
            Resources.UnloadAsset(ta);


            XmlDocument xmlDoc = new XmlDocument();

            xmlDoc.LoadXml(configXml);

            XmlNode root = xmlDoc.SelectSingleNode("config");

            if (root != null)
            {
                XmlElement element = root.SelectSingleNode("datadir") as XmlElement;

                dataDir = element.InnerText;
            }
        }

        // 1.2 解析出埋点信息
        string buryPointDesJson;
        // A non-empty datadir means the table is read as plain JSON from the single subfolder on
        // disk; otherwise it comes from its own asset bundle.
        if (!string.IsNullOrEmpty(dataDir))
        {
            // Console 模式
            StreamReader sr = new StreamReader(dataDir + "/single/buryPoint.json");
            buryPointDesJson = sr.ReadToEnd();
            sr.Close();
        }
        else
        {
            // 播放器模式
            string bundlePath = GameUtils.GetResourcePath("gamedata/gamedata.unity3d");
            string bryuPointDes = GameUtils.GetResourcePath("gamedata/single/burypoint.unity3d");

            AssetBundle bundle = null;
            bundle = AssetBundle.LoadFromFile(bryuPointDes);

            // Without the bundle tracking is turned off and the step table stays empty, so later
            // Step and GuideStep calls do nothing.
            if (bundle == null)
            {
                Debug.Log("bundle== null bEnable false");
                this.m_bEnable = false;
                return;
            }

            TextAsset txtAsset = bundle.LoadAsset<TextAsset>("buryPoint.json");
            buryPointDesJson = txtAsset.text;

            // The JSON text is already held as a string, so unloading the bundle with its loaded
            // assets and destroying the TextAsset loses nothing.
            bundle.Unload(true);
            UnityEngine.Object.DestroyImmediate(txtAsset, true);
        }

        // 1.3
        JsonData bundleJson = JsonMapper.ToObject(buryPointDesJson);
        // Each element must be an object with a name; on a duplicate name the first definition
        // wins. A non-array root leaves the table empty, so every Step reports a missing step.
        if (bundleJson != null && bundleJson.IsArray)
        {
            foreach (JsonData evt in bundleJson)
            {
                string name = evt["name"].ToString();
                if (!dictBuryPointEvnts.ContainsKey(name))
                    dictBuryPointEvnts.Add(name, evt);
            }

        }
        else
        {
            Debug.LogError("埋点配置异常!");
        }
    }



    public void SetEnable(bool enable)
    {
        m_bEnable = enable;
    }

    public int nLan = 1;

    /// <summary>
    /// Sets every reported field to a placeholder ("0" for ids and versions, "unkown" for hardware
    /// and quality), except the platform name taken from the runtime platform, the device id from
    /// SystemInfo, and gid, which is fixed at 3.
    /// </summary>
    public void InitRegularArgs()
    {
        strIsNewPassPort = "0";
        strPlayerId = "0";
        strUUId = "0";
        strChannelId = "0";


        if (Application.platform == RuntimePlatform.Android)
            strPlatform = "android";
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
            strPlatform = "ios";
        else
            strPlatform = "window";
        strLocalVersion = "0";
        strLocalVersionCode = "0";
        strUpdateVersion = "0";
        strUpdateVersionCode = "0";


        strDeviceId = SystemInfo.deviceUniqueIdentifier;
        strTDID = "0";
        strHDID = "0";
        strAFID = "0";
        strIDFA = "0";

        strGid = "3";

        strPhoneBrand = "unkown";
        strPhoneMaker = "unkown";
        strPhoneModel = "unkown";
        strPhoneVersion = "unkown";
        strPhoneLanguage = "unkown";

        strCPUModel = "unkown";
        strGPUModel = "unkown";
        strDeviceLevel = "unkown";
        strQualityPlane = "unkown";
        strQualityScore = "unkown";
        strQualityLevel = "unkown";
    }

    /// <summary>
    /// While true every optional field is added in MakePostData regardless of the event's own
    /// flags, so events differ only in their fixed fields.
    /// </summary>
    private bool whole = true;

    /// <summary>
    /// Rebuilds the common field set from scratch each time, so Add never meets a duplicate key,
    /// and refreshes uuid from the saved uid preference before broadcasting the whole dictionary to
    /// the SDK as super properties.
    /// </summary>
    public void MakeCommonEventData()
    {

        dictCommonEvtData.Clear();

        dictCommonEvtData.Add("platform", strPlatform);
        dictCommonEvtData.Add("isnewpassport", strIsNewPassPort);
        dictCommonEvtData.Add("player_id", strPlayerId);

        if (PlayerPrefs.HasKey("uid"))
            strUUId = PlayerPrefs.GetString("uid");

        dictCommonEvtData.Add("uuid", strUUId);
        dictCommonEvtData.Add("gid", strGid);
        dictCommonEvtData.Add("channel_id", strChannelId);
        dictCommonEvtData.Add("localversion", strLocalVersion);
        dictCommonEvtData.Add("version_code", strLocalVersionCode);
        dictCommonEvtData.Add("update_version", strUpdateVersion);
        dictCommonEvtData.Add("update_version_code", strUpdateVersionCode);

        dictCommonEvtData.Add("device_id", strDeviceId);
        dictCommonEvtData.Add("tdid", strTDID);
        dictCommonEvtData.Add("hdid", strHDID);
        dictCommonEvtData.Add("idfa", strIDFA);
        dictCommonEvtData.Add("afid", strAFID);

        dictCommonEvtData.Add("phone_brand", strPhoneBrand);
        dictCommonEvtData.Add("phone_maker", strPhoneMaker);
        dictCommonEvtData.Add("phone_model", strPhoneModel);

        dictCommonEvtData.Add("phone_version", strPhoneVersion);
        dictCommonEvtData.Add("phone_language", strPhoneLanguage);
        dictCommonEvtData.Add("game_language", GameConfig.strLanguage);

        dictCommonEvtData.Add("cpu_mode", strCPUModel);
        dictCommonEvtData.Add("gpu_mode", strGPUModel);

        dictCommonEvtData.Add("device_level", strDeviceLevel);
        dictCommonEvtData.Add("quality_plane", strQualityPlane);
        dictCommonEvtData.Add("quality_score", strQualityScore);
        dictCommonEvtData.Add("quality_level", strQualityLevel);



        Global.Messenger.Broadcast<string, object>(GMsgID.SDK, "setSuperProperties", dictCommonEvtData);
    }




    /// <summary>
    /// Step definitions keyed by name; dictPostData is the shared output of MakePostData that Step
    /// extends and sends, so it is only valid until the next MakePostData call.
    /// </summary>
    Dictionary<string, JsonData> dictBuryPointEvnts = new Dictionary<string, JsonData>();
    Dictionary<string, string> dictPostData = new Dictionary<string, string>();

    Dictionary<string, string> dictCommonEvtData = new Dictionary<string, string>();

    /// <summary>
    /// Milliseconds since the Unix epoch in UTC, forced to rise strictly on every read: if the last
    /// value was 1000 and the clock still gives 1000 (or goes back), this returns 1001. Step and
    /// GuideStep share lastTimeStamp, so their stamps never repeat.
    /// </summary>
    public long TimeStamp
    {
        get
        {
            long retval;
            DateTime dtNow = DateTime.Now;
            dtNow = dtNow.ToUniversalTime();
            retval = (long)(dtNow.Subtract(new DateTime(1970, 1, 1))).TotalMilliseconds;

            if (retval <= lastTimeStamp)
            {
                retval = lastTimeStamp + 1;
            }

            lastTimeStamp = retval;

            return retval;
        }
    }

    long lastTimeStamp = 0;

    /// <summary>
    /// Fills dictPostData for one send and returns the event definition; the returned JsonData is
    /// the signal of success, while the fields themselves are left in dictPostData for Step to
    /// read. The event must name a method and carry an event_id, which becomes ltype.
    /// </summary>
    public JsonData MakePostData(string stepName)
    {
        dictPostData.Clear();

        JsonData evt;
        string desc = "unkown";
        if (dictBuryPointEvnts.TryGetValue(stepName, out evt))
        {
            desc = GetJsonString(evt, "event_desc");
            if (string.IsNullOrEmpty(desc))
            {
                Debug.LogFormat("埋点:{0},没有配置描述", stepName);
            }

            strMethod = GetJsonString(evt, "method");
            if (string.IsNullOrEmpty(strMethod))
            {
                Debug.LogFormat("埋点:{0},没有配置method", stepName);
                return null;
            }

            dictPostData.Add("method", strMethod);

            dictPostData.Add("bury_version", buryPointVersion);
            // mSendIndex has already been incremented by the caller, so this is the number of the
            // current send.
            dictPostData.Add("send_id", mSendIndex.ToString());
            dictPostData.Add("platform", strPlatform);

            dictPostData.Add("ltype", evt["event_id"].ToString());
            dictPostData.Add("desc", desc);
            dictPostData.Add("timestamp", Convert.ToString(TimeStamp));
            // Each optional field is added when the event flags it true or when whole is set; a
            // flag that is present must be a JSON boolean for GetJsonBoolean's cast.
            if (GetJsonBoolean(evt, "isnewpassport") || whole)
                dictPostData.Add("isnewpassport", strIsNewPassPort);

            if (GetJsonBoolean(evt, "player_id") || whole)
                dictPostData.Add("player_id", strPlayerId);

            // uuid is refreshed from the saved uid preference on every send, so a uid saved after
            // Init is picked up without touching strUUId directly.
            if (PlayerPrefs.HasKey("uid"))
                strUUId = PlayerPrefs.GetString("uid");

            if (GetJsonBoolean(evt, "uuid") || whole)
                dictPostData.Add("uuid", strUUId);
            if (GetJsonBoolean(evt, "gid") || whole)
                dictPostData.Add("gid", strGid);
            if (GetJsonBoolean(evt, "channel_id") || whole)
                dictPostData.Add("channel_id", strChannelId);
            if (GetJsonBoolean(evt, "localversion") || whole)
                dictPostData.Add("localversion", strLocalVersion);
            if (GetJsonBoolean(evt, "version_code") || whole)
                dictPostData.Add("version_code", strLocalVersionCode);
            if (GetJsonBoolean(evt, "update_version") || whole)
                dictPostData.Add("update_version", strUpdateVersion);
            if (GetJsonBoolean(evt, "update_version_code") || whole)
                dictPostData.Add("update_version_code", strUpdateVersionCode);
            if (GetJsonBoolean(evt, "device_id") || whole)
                dictPostData.Add("device_id", strDeviceId);
            if (GetJsonBoolean(evt, "tdid") || whole)
                dictPostData.Add("tdid", strTDID);
            if (GetJsonBoolean(evt, "hdid") || whole)
                dictPostData.Add("hdid", strHDID);
            if (GetJsonBoolean(evt, "idfa") || whole)
                dictPostData.Add("idfa", strIDFA);
            if (GetJsonBoolean(evt, "afid") || whole)
                dictPostData.Add("afid", strAFID);
            if (GetJsonBoolean(evt, "phone_brand") || whole)
                dictPostData.Add("phone_brand", strPhoneBrand);
            if (GetJsonBoolean(evt, "phone_maker") || whole)
                dictPostData.Add("phone_maker", strPhoneMaker);
            if (GetJsonBoolean(evt, "phone_model") || whole)
                dictPostData.Add("phone_model", strPhoneModel);
            if (GetJsonBoolean(evt, "phone_version") || whole)
                dictPostData.Add("phone_version", strPhoneVersion);
            if (GetJsonBoolean(evt, "phone_language") || whole)
                dictPostData.Add("phone_language", strPhoneLanguage);
            if (GetJsonBoolean(evt, "game_language") || whole)
                dictPostData.Add("game_language", GameConfig.strLanguage);
            if (GetJsonBoolean(evt, "cpu_mode") || whole)
                dictPostData.Add("cpu_mode", strCPUModel);
            if (GetJsonBoolean(evt, "gpu_mode") || whole)
                dictPostData.Add("gpu_mode", strGPUModel);
            if (GetJsonBoolean(evt, "device_level") || whole)
                dictPostData.Add("device_level", strDeviceLevel);
            if (GetJsonBoolean(evt, "quality_plane") || whole)
                dictPostData.Add("quality_plane", strQualityPlane);
            if (GetJsonBoolean(evt, "quality_score") || whole)
                dictPostData.Add("quality_score", strQualityScore);
            if (GetJsonBoolean(evt, "quality_level") || whole)
                dictPostData.Add("quality_level", strQualityLevel);

            return evt;
        }
        // Unknown step names, and events without a method, give null, and Step treats that as a
        // missing step.
        return null;


    }

    /// <summary>
    /// Bypasses the step table and the HTTP post; the name and argument string go only to the SDK
    /// messenger.
    /// </summary>
    public void StepCustomEvent(string strEventName, string strArgs)
    {
        Global.Messenger.Broadcast<string, object>(GMsgID.SDK, "logEvent", new object[] { strEventName, strArgs });
    }

    /// <summary>
    /// Returns quietly when disabled, logs an error and stops when MakePostData gives null, and
    /// otherwise sends every entry of dictPostData, plus the extra arguments, both as the HTTP form
    /// and to the SDK as a user_device event.
    /// </summary>
    public void Step(string StepName, object args = null)
    {
        if (!m_bEnable)
            return;

        // Incremented before the lookup so MakePostData can write it as send_id; a failed lookup
        // still consumes the number.
        mSendIndex += 1;

        WWWForm STEP_PARAMS = new WWWForm();

        JsonData evt = MakePostData(StepName);
        if (evt == null)
        {
            Debug.LogError("埋点步数不存在:" + StepName);
            return;
        }

        if (args != null)
        {
            // A string dictionary is serialized whole and stored as a single Ext1 JSON string.
            if (args is Dictionary<string, string>)//字典
            {
                Dictionary<string, string> dictArgs = args as Dictionary<string, string>;

                string extJson = DictToJson(dictArgs);
                dictPostData.Add("Ext1", extJson);
            }
            else if (args is object[])//数组
            {
                object[] objArray = args as object[];

                Dictionary<string, string> dictExt = new Dictionary<string, string>();
                int index = 1;
                // Non-null elements become Ext1, Ext2 and so on in array order; nulls are skipped
                // without taking a number, so { "a", null, 5 } gives Ext1=a and Ext2=5.
                foreach (object obj in objArray)
                {
                    if (obj != null)
                    {
                        dictPostData.Add("Ext" + index, obj.ToString());
                        ++index;
                    }
                }

                string strExt = DictToJson(dictExt);
                if (!string.IsNullOrEmpty(strExt))
                {
                    dictPostData.Add("Ext1", strExt);
                }
            }
            else//其他类型
            {
                // Any other value is wrapped as one pair, so 42 is sent as Ext1 holding the JSON
                // text {"Ext1":"42"}.
                Dictionary<string, string> dictArgs = new Dictionary<string, string>();
                dictArgs.Add("Ext1", args.ToString());

                string extJson = DictToJson(dictArgs);
                dictPostData.Add("Ext1", extJson);

            }
        }


        string desc = GetJsonString(evt, "event_desc");
        if (string.IsNullOrEmpty(desc))
        {
            Debug.LogFormat("埋点:{0},没有配置描述", evt["event_id"]);
        }
        StringBuilder stringBuilder = new StringBuilder();

        string logStep = string.Format("发送埋点 Step:{0} （{1}）------>{2}", StepName, evt["event_id"], desc);

        stringBuilder.Append(logStep);

        stringBuilder.AppendLine();

        stringBuilder.AppendFormat("url:{0}", url);
        stringBuilder.AppendLine();

        // The form and the detail log are built in the same pass, so the file dump shows exactly
        // the fields posted.
        foreach (KeyValuePair<string, string> item in dictPostData)
        {

            stringBuilder.AppendFormat("{0}:{1}", item.Key, item.Value);
            stringBuilder.AppendLine();
            STEP_PARAMS.AddField(item.Key, item.Value);
        }

        if (m_StepWriter != null)
            m_StepWriter.WriteLine(logStep);

        if (m_DetailWrite != null)
            m_DetailWrite.WriteLine(stringBuilder.ToString());

        // The post runs as a coroutine on this component, so it stops if the GameObject is
        // disabled or destroyed before the request finishes.
        StartCoroutine(Post(url, STEP_PARAMS));

        Global.Messenger.Broadcast<string, object>(GMsgID.SDK, "logEvent", new object[] { "user_device", (dictPostData) });
    }


    /// <summary>
    /// Returns an empty string for a null or empty dictionary, otherwise the LitJson object text,
    /// e.g. {"k":"v"}.
    /// </summary>
    string DictToJson(Dictionary<string, string> dict)
    {
        string json = "";

        if (dict != null && dict.Count > 0)
        {
            json = JsonMapper.ToJson(dict);

        }

        return json;
    }

    /// <summary>
    /// Legacy WWW requests queued by WWWRequest and polled in Update until they fail or finish.
    /// </summary>
    List<WWW> requestList = new List<WWW>();

    private void WWWRequest(string url, WWWForm form)
    {
        WWW webRequest = new WWW(url, form);

        requestList.Add(webRequest);

    }
    void Update()
    {
        // The index only advances when the current request is kept, because Remove shifts the next
        // request into slot i.
        for (int i = 0; i < requestList.Count;)
        {
            WWW www = requestList[i];

            // The error is checked first, so a failed request is disposed and removed even if it
            // also reports done; a successful one needs both isDone and full progress.
            if (www.error != null)
            {
                Debug.Log(string.Format("WWW BuryPoint post error:{0}", www.error));
                www.Dispose();
                requestList.Remove(www);
            }
            else if (www.isDone && www.progress == 1)
            {
                Debug.Log(string.Format("WWW BuryPoint post isDone:{0} text:{1}", www.url, www.text));
                www.Dispose();
                requestList.Remove(www);
            }
            else
            {
                ++i;
            }

        }
    }

    /// <summary>
    /// Sends the form as a POST and waits for it; the using block disposes the request once the
    /// coroutine resumes after completion.
    /// </summary>
    IEnumerator Post(string url, WWWForm form)
    {
        using (UnityWebRequest request = UnityWebRequest.Post(url, form))
        {
            yield return request.SendWebRequest();


            if (!string.IsNullOrEmpty(request.error))
            {
            }

        }
    }

    /// <summary>
    /// Posts a fixed field set for a numbered guide step without the step table: the send counter
    /// and timestamp are shared with Step, and every device and version field is included. Unlike
    /// Step it does not reread the saved uid, write the log files or notify the SDK.
    /// </summary>
    public void GuideStep(int step)
    {
        if (!m_bEnable)
            return;


        mSendIndex += 1;

        WWWForm STEP_PARAMS = new WWWForm();



        STEP_PARAMS.AddField("method", "Step.getStep");
        STEP_PARAMS.AddField("bury_version", buryPointVersion);
        STEP_PARAMS.AddField("send_id", mSendIndex);
        STEP_PARAMS.AddField("platform", strPlatform);
        STEP_PARAMS.AddField("step", step.ToString());
        STEP_PARAMS.AddField("timestamp", Convert.ToString(TimeStamp));
        STEP_PARAMS.AddField("isnewpassport", strIsNewPassPort);
        STEP_PARAMS.AddField("player_id", strPlayerId);
        STEP_PARAMS.AddField("uuid", strUUId);
        STEP_PARAMS.AddField("gid", strGid);
        STEP_PARAMS.AddField("channel_id", strChannelId);
        STEP_PARAMS.AddField("localversion", strLocalVersion);
        STEP_PARAMS.AddField("version_code", strLocalVersionCode);

        STEP_PARAMS.AddField("update_version", strUpdateVersion);
        STEP_PARAMS.AddField("update_version_code", strUpdateVersionCode);

        STEP_PARAMS.AddField("device_id", strDeviceId);
        STEP_PARAMS.AddField("tdid", strTDID);
        STEP_PARAMS.AddField("hdid", strHDID);
        STEP_PARAMS.AddField("idfa", strIDFA);
        STEP_PARAMS.AddField("afid", strAFID);
        STEP_PARAMS.AddField("phone_brand", strPhoneBrand);
        STEP_PARAMS.AddField("phone_maker", strPhoneMaker);
        STEP_PARAMS.AddField("phone_model", strPhoneModel);
        STEP_PARAMS.AddField("phone_version", strPhoneVersion);
        STEP_PARAMS.AddField("phone_language", strPhoneLanguage);
        STEP_PARAMS.AddField("game_language", GameConfig.strLanguage);
        STEP_PARAMS.AddField("cpu_mode", strCPUModel);
        STEP_PARAMS.AddField("gpu_mode", strGPUModel);
        STEP_PARAMS.AddField("device_level", strDeviceLevel);
        STEP_PARAMS.AddField("quality_plane", strQualityPlane);
        STEP_PARAMS.AddField("quality_score", strQualityScore);
        STEP_PARAMS.AddField("quality_level", strQualityLevel);

        StartCoroutine(Post(url, STEP_PARAMS));

    }

    /// <summary>
    /// Reads 18 fixed-width digits from the language resource: 3 for nation, 3 for language, 2
    /// platform, 4 region, 4 reserve and 2 game id. For example 001002030004000506 gives 1, 2, 3,
    /// 4, 5 and 6. A shorter or non-numeric text makes Substring or int.Parse throw; a missing or
    /// empty resource leaves all values unchanged.
    /// </summary>
    public void ParseRegin()
    {
        TextAsset lanAsset = Resources.Load("language") as TextAsset;
        if (lanAsset != null)
        {
            string fmtRegion = lanAsset.text;
            if (!string.IsNullOrEmpty(fmtRegion))
            {
                nNation = int.Parse(fmtRegion.Substring(0, 3));
                nLan = int.Parse(fmtRegion.Substring(3, 3));
                nPlatform = int.Parse(fmtRegion.Substring(6, 2));
                nRegion = int.Parse(fmtRegion.Substring(8, 4));
                nReserve = int.Parse(fmtRegion.Substring(12, 4));
                nGameID = int.Parse(fmtRegion.Substring(16, 2));

            }

        }
    }

    /// <summary>
    /// Takes the version attribute of the app root in the version resource, split as name(code):
    /// "1.4.2(37)" has '(' at 5 and ')' at 8, so the local version is "1.4.2" and the code is the 2
    /// characters after '(', "37". The attribute must contain both brackets in that order, or
    /// Substring throws; a missing resource or app element keeps the defaults from InitRegularArgs.
    /// </summary>
    public void ParseVersion()
    {
        TextAsset txtAsset = Resources.Load("version") as TextAsset;
        if (txtAsset != null)
        {
            string configXml = txtAsset.text;

            Resources.UnloadAsset(txtAsset);
            
            XmlDocument versionDoc = new XmlDocument();
            versionDoc.LoadXml(configXml);

            XmlElement app = versionDoc.SelectSingleNode("app") as XmlElement;
            if (app != null)
            {
                string version = app.GetAttribute("version");

                int pos = version.IndexOf('(');
                int pos1 = version.IndexOf(')');

                strLocalVersion = version.Substring(0, pos);
                strLocalVersionCode = version.Substring(pos + 1, pos1 - pos - 1);

            }
        }
    }

    /// <summary>
    /// An absent key counts as false; a present one must hold a JSON boolean, and evt must be a
    /// JSON object for the dictionary cast.
    /// </summary>
    bool GetJsonBoolean(JsonData evt, string key)
    {
        if (((IDictionary)evt).Contains(key))
        {
            return Convert.ToBoolean((bool)evt[key]);
        }

        return false;
    }

    /// <summary>
    /// Returns null for an absent key, which callers treat like an empty value; a present key must
    /// hold a JSON string.
    /// </summary>
    string GetJsonString(JsonData evt, string key)
    {
        if (((IDictionary)evt).Contains(key))
        {
            return (string)evt[key];
        }

        return null;
    }


    #region //新的埋点协议

    public void SendStartPost(EPointStep step)
    {
    }

    public void SendStepPost(int step)
    {
    }
    #endregion
}
