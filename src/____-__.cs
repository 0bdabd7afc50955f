/*
 * Reads an 18-digit region code from the "language" resource, splits it into static numeric
 * fields, and then sets up text-language and audio-region state from it. LanguageRegion and
 * AudioRegion each combine that code with values stored in PlayerPrefs, so a saved choice
 * overrides the code on later runs. Install flags for languages and audio packs are persisted per
 * index and mirrored in static arrays or dictionaries. ParseRegion must run first: it sets
 * GameConfig.nation and nLan, which InitAudioRegion and Init then read.
 */
using System.Collections.Generic;
using UnityEngine;

public class RegionCode
{
	public static int nNation;
	/// <summary>
	/// Defaults to 1 and keeps that value when the resource is missing or empty, because
	/// ParseRegion returns before parsing.
	/// </summary>
	public static int nLan = 1;
	public static int nPlatform;
	public static int nRegion;
	public static int nReserve;
	public static int nGameID;
	/// <summary>
	/// The index into this array is the language id used by nLan, currentLanguage and the
	/// PlayerPrefs keys, so 4 is "en".
	/// </summary>
	public static string[] arrLan = new string[]
	{
		"zh-Def",
		"zh-Hans",
		"zh-Hant",
		"kr",
		"en"
	};
	public static string[] nationAudioArr = new string[]{"zh_cn", "zh_tw", "zh_hk"};
	/// <summary>
	/// Fixed-width decimal fields: chars 0-2 nation, 3-5 language, 6-7 platform, 8-11 region, 12-15
	/// reserve, 16-17 game id. For example, a code beginning "002004" gives nNation 2 and nLan 4.
	/// </summary>
	public static void ParseRegion()
	{
		string code = null;
		UnityEngine.Object asset = Resources.Load("language");
		if (asset != null)
		{
			code = asset.ToString();
			Resources.UnloadAsset(asset);
		}
		if (string.IsNullOrEmpty(code))
		{
			return;
		}
		// Any code containing "zh" is replaced by the built-in 18-digit code before parsing.
		if (code.Contains("zh"))
		{
			code = "001001010000000101";
		}
		// Substring throws when the code is shorter than 18 characters, and int.Parse throws when
		// a field is not numeric.
		RegionCode.nNation = int.Parse(code.Substring(0, 3));
		RegionCode.nLan = int.Parse(code.Substring(3, 3));
		RegionCode.nPlatform = int.Parse(code.Substring(6, 2));
		RegionCode.nRegion = int.Parse(code.Substring(8, 4));
		RegionCode.nReserve = int.Parse(code.Substring(12, 4));
		RegionCode.nGameID = int.Parse(code.Substring(16, 2));
		// Assigned before InitAudioRegion, which checks GameConfig.nation to pick the default
		// audio region.
		GameConfig.nation = (eNation)RegionCode.nNation;
		AudioRegion.InitAudioRegion();
		LanguageRegion.Init();
	}
	public static bool CheckNation(eNation nationCode)
	{
		return RegionCode.nNation == (int)nationCode;
	}
	public static bool IsEnglish()
	{
		return RegionCode.nLan == 4;
	}
}
public class LanguageRegion
{
	public static int currentLanguage;
	/// <summary>
	/// One install flag per entry of arrLan; 1 means installed.
	/// </summary>
	public static readonly int[] installStateArr = new int[RegionCode.arrLan.Length];
	public static readonly string selectLanguageDoneStr = "SelectLanguageDone";
	/// <summary>
	/// Priority for the language: a saved "CurrentNationLang" value, then the system language for
	/// English or Chinese, otherwise the nLan parsed from the code. The result is written back to
	/// nLan.
	/// </summary>
	public static void Init()
	{
		LanguageRegion.currentLanguage = RegionCode.nLan;
		for (int i = 0; i < LanguageRegion.installStateArr.Length; i++)
		{
			LanguageRegion.installStateArr[i] = PlayerPrefs.GetInt(LanguageRegion.GetLangStateStr(i));
		}
		if (PlayerPrefs.HasKey(LanguageRegion.GetCurrentLangStateStr()))
		{
			LanguageRegion.currentLanguage = PlayerPrefs.GetInt(LanguageRegion.GetCurrentLangStateStr());
		}
		else
		{
			switch (Application.systemLanguage)
			{
			case SystemLanguage.English:
				LanguageRegion.currentLanguage = 4;
				break;
			case SystemLanguage.Chinese:
			case SystemLanguage.ChineseSimplified:
			case SystemLanguage.ChineseTraditional:
				LanguageRegion.currentLanguage = 1;
				break;
			}
		}
		RegionCode.nLan = LanguageRegion.currentLanguage;
	}
	public static void ChangeCurrentLanguage(string langName)
	{
		PlayerPrefs.SetInt(LanguageRegion.GetCurrentLangStateStr(), LanguageRegion.GetLangId(langName));
	}
	/// <summary>
	/// Round-trips the index through its name to persist the id; an out-of-range index becomes ""
	/// and therefore stores -1.
	/// </summary>
	public static void SetCurrentLanguage(int i)
	{
		RegionCode.nLan = i;
		LanguageRegion.currentLanguage = i;
		LanguageRegion.ChangeCurrentLanguage(LanguageRegion.GetCurrentLanguage());
	}
	public static string GetCurrentLanguage()
	{
		// An index outside arrLan, such as the -1 stored for an unknown name, logs and gives "".
		if (LanguageRegion.currentLanguage >= 0 && RegionCode.arrLan.Length > LanguageRegion.currentLanguage)
		{
			return RegionCode.arrLan[LanguageRegion.currentLanguage];
		}
		Debug.Log("GetCurrentLanguage error : " + LanguageRegion.currentLanguage.ToString());
		return "";
	}
	public static void InstallDone(string langName)
	{
		int id = LanguageRegion.GetLangId(langName);
		if (id != -1)
		{
			PlayerPrefs.SetInt(LanguageRegion.GetLangStateStr(id), 1);
			LanguageRegion.installStateArr[id] = 1;
		}
	}
	public static bool IsInstalled(string langName)
	{
		int id = LanguageRegion.GetLangId(langName);
		if (id < 0)
		{
			return false;
		}
		return LanguageRegion.installStateArr[id] == 1;
	}
	/// <summary>
	/// Names come back lowercased and in arrLan order, e.g. "zh-hans".
	/// </summary>
	public static List<string> GetInstallLangList()
	{
		List<string> list = new List<string>();
		for (int i = 0; i < LanguageRegion.installStateArr.Length; i++)
		{
			if (LanguageRegion.installStateArr[i] == 1)
			{
				list.Add(RegionCode.arrLan[i].ToLower());
			}
		}
		return list;
	}
	/// <summary>
	/// Case-insensitive linear match; a null name throws on ToLower.
	/// </summary>
	public static int GetLangId(string langName)
	{
		for (int i = 0; i < RegionCode.arrLan.Length; i++)
		{
			if (RegionCode.arrLan[i].ToLower() == langName.ToLower())
			{
				return i;
			}
		}
		Debug.Log("GetLangId error ! " + langName);
		return -1;
	}
	private static string GetLangStateStr(int id)
	{
		return "NationLangState" + id.ToString();
	}
	private static string GetCurrentLangStateStr()
	{
		return "CurrentNationLang";
	}
}
public class AudioRegion
{
	public static Dictionary<eAudioRegion,int> installStateDict;
	public static Dictionary<eAudioRegion,string> audioRegionStrDict;
	public static eAudioRegion audioRegion
	{
		get;
		private set;
	}
	/// <summary>
	/// Maps enum values 0, 1 and 2, cast from array indexes, to the lowercased audio names; the
	/// install flags stay empty until InitAudioRegion runs.
	/// </summary>
	static AudioRegion()
	{
		AudioRegion.installStateDict = new Dictionary<eAudioRegion, int>();
		AudioRegion.audioRegionStrDict = new Dictionary<eAudioRegion, string>();
		for (int i = 0; i < RegionCode.nationAudioArr.Length; i++)
		{
			AudioRegion.audioRegionStrDict.Add((eAudioRegion)i, RegionCode.nationAudioArr[i].ToLower());
		}
	}
	public static void SetAudioRegion(eAudioRegion audioRegion)
	{
		AudioRegion.audioRegion = audioRegion;
		PlayerPrefs.SetInt(AudioRegion.GetAudioRegionCodeStateStr(), (int)audioRegion);
	}
	public static eAudioRegion GetDefaultRegion()
	{
		return eAudioRegion.zh_cn;
	}
	/// <summary>
	/// Exact match after lowering; names not in the map give eAudioRegion.None.
	/// </summary>
	public static eAudioRegion GetAudioRegionType(string langName)
	{
		string lowerName = langName.ToLower();
		foreach (KeyValuePair<eAudioRegion, string> pair in AudioRegion.audioRegionStrDict)
		{
			if (string.Equals(pair.Value, lowerName))
			{
				return pair.Key;
			}
		}
		return eAudioRegion.None;
	}
	public static string GetAudioRegionStr(eAudioRegion audioRegion)
	{
		if (AudioRegion.audioRegionStrDict.ContainsKey(audioRegion))
		{
			return AudioRegion.audioRegionStrDict[audioRegion];
		}
		Debug.LogError("GetCurrentAudioRegionStr error :  " + audioRegion.ToString());
		return "";
	}
	public static string GetCurrentAudioRegionStr()
	{
		return AudioRegion.GetAudioRegionStr(AudioRegion.audioRegion);
	}
	/// <summary>
	/// True only when a flag was loaded or set for that region and equals 1.
	/// </summary>
	public static bool IsInstall(string langName)
	{
		eAudioRegion region = AudioRegion.GetAudioRegionType(langName);
		int state = 0;
		return AudioRegion.installStateDict.TryGetValue(region, out state) && state == 1;
	}
	/// <summary>
	/// The ContainsKey guard lets this run more than once without Add throwing. A saved region
	/// wins; otherwise datalan3 gets zh_tw and other nations get zh_cn, and SetAudioRegion saves
	/// the choice so the next run takes the first branch.
	/// </summary>
	public static void InitAudioRegion()
	{
		for (int i = 0; i < RegionCode.nationAudioArr.Length; i++)
		{
			if (PlayerPrefs.HasKey(AudioRegion.GetAudioStateStr(i)) && !AudioRegion.installStateDict.ContainsKey((eAudioRegion)i))
			{
				AudioRegion.installStateDict.Add((eAudioRegion)i, PlayerPrefs.GetInt(AudioRegion.GetAudioStateStr(i)));
			}
		}
		if (PlayerPrefs.HasKey(AudioRegion.GetAudioRegionCodeStateStr()))
		{
			AudioRegion.audioRegion = (eAudioRegion)PlayerPrefs.GetInt(AudioRegion.GetAudioRegionCodeStateStr());
		}
		else if (GameConfig.nation == eNation.datalan3)
		{
			AudioRegion.SetAudioRegion(eAudioRegion.zh_tw);
		}
		else
		{
			AudioRegion.SetAudioRegion(AudioRegion.GetDefaultRegion());
		}
	}
	public static void InstallDone(string languageName)
	{
		eAudioRegion region = AudioRegion.GetAudioRegionType(languageName);
		if (region != eAudioRegion.None)
		{
			PlayerPrefs.SetInt(AudioRegion.GetAudioStateStr((int)region), 1);
			// The indexer adds or overwrites, unlike the Add in InitAudioRegion.
			AudioRegion.installStateDict[region] = 1;
		}
	}
	/// <summary>
	/// Order follows dictionary enumeration, not the order of nationAudioArr.
	/// </summary>
	public static List<string> GetInstallList()
	{
		List<string> list = new List<string>();
		foreach (KeyValuePair<eAudioRegion, int> pair in AudioRegion.installStateDict)
		{
			if (pair.Value == 1)
			{
				list.Add(AudioRegion.GetAudioRegionStr(pair.Key));
			}
		}
		return list;
	}
	private static string GetAudioRegionCodeStateStr()
	{
		return "AudioRegionCodeNew";
	}
	private static string GetAudioStateStr(int id)
	{
		return "NationAudioState" + id.ToString();
	}
}
