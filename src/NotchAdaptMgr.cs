/*
 * Decides whether the screen should use full-screen layout around a notch and reports the decision
 * to one stored callback. The string handlers parse safe width data, SetFullScreen applies the
 * force flag before calling back, and the mask helpers toggle a fixed UI object.
 */
using UnityEngine;
using UnityEngine.Assertions;
using System;
using LitJson;

public class NotchAdaptMgr : MonoBehaviour {

    
    System.Action<bool> callback;
    public bool isFullScreenAdapt = true;

    public bool bForceFullScreen = false;//是否强制全屏

    void Awake()
    {
    }
    public void CheckNotch(System.Action<bool> callback = null)
    {
        this.callback = callback;
    }

    public void SetForceFullScreen(bool value)
    {
        bForceFullScreen = value;
    }

    void OnNotchAdapt(string arg)
    {
        int safeWidth = Convert.ToInt32(arg);

        SetFullScreen(false);

    }


    public void SetFullScreen(bool value)
    {
        isFullScreenAdapt = value;
        if (bForceFullScreen) isFullScreenAdapt = true; 

        if (callback != null)
        {
            callback(isFullScreenAdapt);
        }

    }


    void OnNotchAdaptByPixels(string arg)
    {
        // Expects "safeWidth|notchSize": with a 1080-pixel screen and "1040|80", 1000 is below
        // 1040 so full-screen is turned off; when space suffices nothing changes and no callback
        // fires.
        string[] args = arg.Split('|');

        int safeWidth = Convert.ToInt32(args[0]);
        int notchSize = Convert.ToInt32(args[1]);
        // 宽
        int widthPixels = Screen.width;

        if(widthPixels - notchSize < safeWidth)
        {
            // 审核没过
            isFullScreenAdapt = false;
            if (bForceFullScreen) isFullScreenAdapt = true;

            if (callback != null)
            {
                callback(isFullScreenAdapt);
            }
        }
        
    }

    public void ShowBgMask()
    {
        GameObject bgMask = GameObject.Find("ui_root/Camera/GameUIRoot/ui_BgMask");
        if (bgMask) bgMask.SetActive(true);
    }

    public void HideBgMask()
    {
        GameObject bgMask = GameObject.Find("ui_root/Camera/GameUIRoot/ui_BgMask");
        if (bgMask) bgMask.SetActive(false);
    }

}
