/// <summary>
/// Declares integer-valued enums for app type, login type, nation data region, audio region, point
/// steps and platform environment, plus PlatformUrlData, which groups service URLs. Every enum
/// member has an explicit value, so members can be stored and compared as integers. eAudioRegion
/// uses -1 for no region.
/// </summary>
public enum eAppType
{
    None = 0,
}

public enum loginSDKType
{
    None = 0,
    IXVOVEL = 1, //自有账号登陆
}

public enum eNation
{
    def = 0,
    datalan1 = 1, //欧美、加拿大、澳洲，统一名称为   DataLan01
    gangao = 2, //港澳台    DataLan02
    datalan3 = 3, //其他国家，统一名称为   DataLan03
    xinma = 4, //泰国、菲律宾、马来西亚、新加坡，统一名称为   DataLan04
    datalan5 = 5, //欧盟   DataLan05

    korean = 6, //韩语 060
}

public enum eAudioRegion
{
    None = -1,
    zh_cn = 0,
    zh_tw = 1,
    zh_hk = 2,
}

public enum EPointStep
{
    Point_Step10 = 10,
    Point_Step20 = 20,
    Point_Step30 = 30,
    Point_Step35 = 35,
    Point_Step40 = 40,
    Point_Step45 = 45,
    Point_Step50 = 50,
    Point_Step60 = 60,
    Point_Step70 = 70,
    Point_Step80 = 80,
    Point_Step85 = 85,
    Point_Step90 = 90,
    Point_Step100 = 100,
    Point_Step110 = 110,
    Point_Step120 = 120,
    Point_Step130 = 130,
    Point_Step200 = 200,
    Point_Step300 = 300,
    Point_Step400 = 400,
    Point_Step500 = 500,
    Point_Step600 = 600,
    Point_Step700 = 700,
    Point_Step800 = 800,
    Point_Step900 = 900,
    Point_Step1000 = 1000,
    Point_Step1100 = 1100,
    Point_Step1200 = 1200,
    /// <summary>
    /// Audio entries start at 2000, above the step values, which end at 1200.
    /// </summary>
    Audio_zh = 2000, //中文语音识别
    Audio_tw = 2001, //繁体繁体语音识别
    Audio_hk = 2002, //繁体港澳语音识别
}

public enum ePlatformEnvType
{
    InnerNet = 0,
    OuterNet = 1,
}

public struct PlatformUrlData
{
    public string passportURL;
    public string serviceURL;
    public string deviceURL;
    public string gapiURL;
    public string noticeURL; //公告url
    public string externalUrl; //外部传参url
}
