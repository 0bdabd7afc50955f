/*
 * Three facts. The first checks that bridge getters return whatever the registered call handler
 * stores in a static field. The second checks that GameConfig's new-device server and HTTPS flag
 * follow the nation and base-package settings. The third checks that the asset bundle manager's
 * instance keeps one resident bundle dictionary. The config fact resets nation and platform in a
 * finally block because those statics are shared with the other test classes.
 */
using FendaRel;
using UnityEngine;
using Xunit;

public class BridgeTests
{
    [Fact]
    public void BridgeGettersReturnWhatTheHandlerStored()
    {
        // The handler only assigns a static field; the getter then returns that field, so its
        // result comes from the handler's side effect.
        Bridger.RegisterCall("GetUserToken", arg => SDKBridge.strUserToken = "token-1");
        // The getter's argument reaches the handler as arg, so "en" gives true and "kr" gives
        // false.
        Bridger.RegisterCall("IsNationLangValid", arg => ResUpdateBridge.bIsNationLangValid = (string)arg == "en");
        Assert.Equal("token-1", SDKBridge.GetUserToken());
        Assert.True(ResUpdateBridge.IsNationLangValid("en"));
        Assert.False(ResUpdateBridge.IsNationLangValid("kr"));

        // The first handler stays, and a throwing handler is swallowed.
        Bridger.RegisterCall("GetUserToken", arg => SDKBridge.strUserToken = "token-2");
        Assert.Equal("token-1", SDKBridge.GetUserToken());
        Bridger.RegisterCall("GetPayOrderID", arg => { throw new System.InvalidOperationException(); });
        // With the exception swallowed, nothing is stored and the getter yields null.
        Assert.Null(SDKBridge.GetPayOrderID());
    }

    [Fact]
    public void GameConfigFollowsNationAndBasePackage()
    {
        try
        {
            GameConfig.bIsBasePackage = false;
            GameConfig.nation = eNation.datalan3;
            Assert.Equal("https://newdevice.tw.example/", GameConfig.strNewdeviceServer);
            Assert.True(GameConfig.bUseHttps);
            GameConfig.nation = eNation.korean;
            Assert.Equal("http://newdevice.example:8005/", GameConfig.strNewdeviceServer);
            Assert.False(GameConfig.bUseHttps);
            GameConfig.bIsBasePackage = true;
            GameConfig.nation = eNation.datalan5;
            Assert.Equal("http://newdevice.base.example/", GameConfig.strNewdeviceServer);
            Assert.False(GameConfig.bUseHttps);

            Screen.width = 1920;
            Screen.height = 1080;
            // screenScale is width over height: 1920 / 1080, about 1.778.
            Assert.Equal(1920f / 1080f, GameConfig.screenScale);

            Assert.Equal("ixvovel_sgzj2", SDKBridge.GetGameSDKConfigPlatForm());
            GameConfig.strGameSDKConfigPlatForm = "android_igst";
            Assert.Equal("android_igst", SDKBridge.GetGameSDKConfigPlatForm());
            // Setting the platform string to android_igst is enough to make bIsTaiWanIGS true.
            Assert.True(GameConfig.bIsTaiWanIGS);
        }
        finally
        {
            GameConfig.nation = eNation.def;
            GameConfig.strGameSDKConfigPlatForm = null;
        }
    }

    [Fact]
    public void ResidentBundlesShareOneDictionary()
    {
        // Storing a null value still adds the key, so ContainsKey on a later Instance() call shows
        // the dictionary is shared.
        AssetBundleManager.Instance().dictResidentAssetBundle["ui"] = null;
        Assert.Same(AssetBundleManager.Instance(), AssetBundleManager.Instance());
        Assert.True(AssetBundleManager.Instance().dictResidentAssetBundle.ContainsKey("ui"));
    }
}
