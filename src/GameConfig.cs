/*
 * Holds process-wide static settings: version strings, device and tracking identifiers, SDK
 * platform strings and free-form parameters. Screen metrics are read live from Unity's Screen, so
 * they track resolution changes. The derived properties bUseHttps, strNewdeviceServer and
 * bIsTaiWanIGS are computed on each read from nation, bIsBasePackage and strGameSDKConfigPlatForm.
 * Assigning those fields changes what they return from then on.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameConfig
{
    public static string localShowVersion { get; set; }

    public static string localVersion { get; set; }

    public static string packageShowVersion { get; set; }

    public static string packageVersion { get; set; }

    public static string remoteVisVersion { get; set; }

    public static string channelId { get; set; }

    public static bool bIsFullScreenAdapt = true;

    public static string strDeviceId { get; set; }

    public static string strTDID { get; set; }

    public static string strIDFA { get; set; }

    public static string strAFID { get; set; }

    public static string strUUId { get; set; }

    public static string strHDID { get; set; }

    public static string strLanguage = string.Empty;

    public static string strTalkingdataAppID { get; set; }

    public static Dictionary<string, string> dictParams = new Dictionary<string, string>();

    public static string strGameSDKConfigPlatForm = null;

    public static string strGameSDKConfigUpdateCheckPath = null;

    public static string strPushTagPrefix = "";

    public static int screenHeight
    {
        get
        {
            return Screen.height;
        }
    }

    public static int screenWidth
    {
        get
        {
            return Screen.width;
        }
    }

    public static float screenScale
    {
        get
        {
            // Float division keeps the fraction: 1920 by 1080 gives about 1.78. A height of 0
            // yields infinity or NaN rather than an exception.
            return (float)screenWidth / (float)screenHeight;
        }
    }

    public static PlatformUrlData platformUrlData { get; set; }

    public static bool bUseHttps
    {
        get
        {
            // HTTPS is chosen only for datalan5 or datalan3 outside the base package. Because
            // bIsBasePackage starts as true, this returns false until that flag is cleared.
            if( nation == eNation.datalan5 ||nation==eNation.datalan3)
            {
                if (!bIsBasePackage)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public static string strNewdeviceServer
    {
        get
        {
            // The base-package check runs before the nation checks, so it wins. For example,
            // nation datalan3 in a base package still gets the plain http base host.
            if(bIsBasePackage) return "http://newdevice.base.example/";
            if (nation == eNation.datalan3)
            {
                return "https://newdevice.tw.example/";
            }
            else if (nation == eNation.datalan5)
            {
                return "https://newdevice.asia.example/";
            }
            return "http://newdevice.example:8005/";
        }
    }

    public static eNation nation = eNation.def;

    public static loginSDKType LoginSDKType = loginSDKType.None;

    public static bool bIsBasePackage = true;

    public static bool bIsTaiWanIGS
    {
        get
        {
            // This is an exact, case-sensitive match, so a null or differently cased platform
            // string gives false.
            return strGameSDKConfigPlatForm == "android_igst";
        }
    }

    public static bool bIsUseIxvovelLogin = true;

    public static void CONFIG_TEST()
    {
    }
}
