/*
 * Wraps queries to the platform SDK. Each getter sends a named request through Bridger.Call and
 * then returns a matching static field as it stands once Call returns. The fields start as null or
 * false and keep those values until something assigns them, so a result is only current if the
 * call fills the field before returning.
 */
using UnityEngine;

public class SDKBridge
{
    public static string GetGameSDKConfigPlatForm(string strDefault = "ixvovel_sgzj2")
    {
        // The default platform name is used whenever the configured value is null or empty.
        string text = strDefault;
        string strGameSDKConfigPlatForm = GameConfig.strGameSDKConfigPlatForm;
        if (!string.IsNullOrEmpty(strGameSDKConfigPlatForm))
        {
            text = strGameSDKConfigPlatForm;
        }
        return text;
    }

    public static string strPayOrderID;

    public static string GetPayOrderID()
    {
        // Returns strPayOrderID after the call, whatever value that field then holds.
        FendaRel.Bridger.Call("GetPayOrderID");
        return strPayOrderID;
    }

    public static string strUserToken;

    public static string GetUserToken()
    {
        FendaRel.Bridger.Call("GetUserToken");
        return strUserToken;
    }

    public static bool bIsGameUserSupport;

    public static bool IsGameUserSupport(string functionName)
    {
        FendaRel.Bridger.Call("IsGameUserSupport", functionName);
        return bIsGameUserSupport;
    }

    public static string strtNetAnalysisPackageName;

    public static string GetNetAnalysisPackageName()
    {
        FendaRel.Bridger.Call("GetNetAnalysisPackageName");
        return strtNetAnalysisPackageName;
    }

    public static bool bGamePushTagState;

    public static bool GetGamePushTagState(string tagName)
    {
        FendaRel.Bridger.Call("GetGamePushTagState", tagName);
        return bGamePushTagState;
    }

    public static bool bIsGameIAPSupport;

    public static bool IsGameIAPSupport(string functionName)
    {
        FendaRel.Bridger.Call("IsGameIAPSupport", functionName);
        return bIsGameIAPSupport;
    }
}
