/*
 * Checks region parsing, the language and audio install lists, and HDAssert's null checks. The
 * region fact runs with the system language unknown and resets nation in a finally block. The
 * assert fact captures Assert-type log messages. Afterwards it restores raiseExceptions, the log
 * hook and timeScale, because those are global to every test.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RegionAssertTests
{
    [Fact]
    public void ParseRegionSetsNationLanguageAndAudio()
    {
        TestHost.Init();
        Application.systemLanguage = SystemLanguage.Unknown;
        try
        {
            // With the system language unknown, parsing gives nation 3, audio zh_tw and language
            // zh-Hans.
            RegionCode.ParseRegion();
            Assert.Equal(3, RegionCode.nNation);
            Assert.Equal(eNation.datalan3, GameConfig.nation);
            Assert.Equal(eAudioRegion.zh_tw, AudioRegion.audioRegion);
            Assert.Equal("zh-Hans", LanguageRegion.GetCurrentLanguage());

            // Install names are stored lower-cased, so ZH-HANT is listed and found as zh-hant.
            LanguageRegion.InstallDone("ZH-HANT");
            Assert.True(LanguageRegion.IsInstalled("zh-hant"));
            Assert.False(LanguageRegion.IsInstalled("kr"));
            Assert.Equal(new List<string> { "zh-hant" }, LanguageRegion.GetInstallLangList());
            AudioRegion.InstallDone("zh_hk");
            Assert.True(AudioRegion.IsInstall("zh_hk"));
            Assert.False(AudioRegion.IsInstall("zh_cn"));

            // Saved choices win on the next start.
            LanguageRegion.SetCurrentLanguage(4);
            AudioRegion.SetAudioRegion(eAudioRegion.zh_cn);
            RegionCode.ParseRegion();
            Assert.True(RegionCode.IsEnglish());
            Assert.Equal("zh_cn", AudioRegion.GetCurrentAudioRegionStr());

            LanguageRegion.ChangeCurrentLanguage("unknown");
            // An unknown language name leaves the current language empty after Init.
            LanguageRegion.Init();
            Assert.Equal("", LanguageRegion.GetCurrentLanguage());
        }
        finally
        {
            GameConfig.nation = eNation.def;
        }
    }

    [Fact]
    public void NullAndDestroyedObjectsFailTheAssertion()
    {
        List<string> asserts = new List<string>();
        Application.LogCallback capture = (text, trace, type) => { if (type == LogType.Assert) asserts.Add(text); };
        Application.logMessageReceivedThreaded += capture;
        GameObject gone = new GameObject("gone");
        Object.Destroy(gone);
        try
        {
            HDAssert.IsNotNull(new object(), "value", "not failing");
            HDAssert.IsNotNull(new GameObject("alive"), "alive", "not failing");
            // A plain null and a destroyed GameObject both count as null, while the two live
            // objects above log nothing.
            HDAssert.IsNotNull((object)null, "hp", "no hp");
            HDAssert.IsNotNull(gone, "gone", "destroyed");
            HDAssert.IsNotNull<string>(null, "no text");
            HDAssert.IsNotNull(gone);
            // Each of the four failing calls logs once, including the ones without a name or
            // message.
            Assert.Equal(4, asserts.Count);
            Assert.StartsWith("no hp\nAssertion failure. hp is Null", asserts[0]);
            Assert.StartsWith("destroyed\nAssertion failure. gone is Null", asserts[1]);
            Assert.StartsWith("no text\n", asserts[2]);
            // A failed assertion sets timeScale to 0, which the finally block puts back to 1.
            Assert.Equal(0, Time.timeScale);

            UnityEngine.Assertions.Assert.raiseExceptions = true;
            // With raiseExceptions on, the failure throws instead of logging, so the count stays
            // at 4.
            Assert.Throws<UnityEngine.Assertions.AssertionException>(() => HDAssert.IsNotNull(gone, "gone", "thrown"));
            Assert.Equal(4, asserts.Count);
        }
        finally
        {
            UnityEngine.Assertions.Assert.raiseExceptions = false;
            Application.logMessageReceivedThreaded -= capture;
            Time.timeScale = 1;
        }
    }
}
