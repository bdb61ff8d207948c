// Stand-in for the Android native plugin's classes that src/ calls, which can't be had here: only
// the members that src/, example/ and tests/ call. The package check answers from the packages
// installed on the stand-in device. Ads, Play Games sign-in, analytics and Android's share sheet
// are not rebuilt: each keeps what it was asked, for a test to read, and logs it with Debug.Log.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SA_Singleton<T> where T : new()
{
	public static readonly T instance = new T();
}

public class AN_PackageCheckResult
{
	public string packageName;
	public bool IsSucceeded;
}

/// <summary>The package check, answered from the stand-in device.</summary>
public class AndroidNativeUtility : SA_Singleton<AndroidNativeUtility>
{
	/// <summary>The apps on the stand-in device; the host installs them.</summary>
	public static readonly HashSet<string> InstalledPackages = new HashSet<string>();
	public static event Action<AN_PackageCheckResult> OnPackageCheckResult;

	public void CheckIsPackageInstalled(string packageName)
	{
		OnPackageCheckResult?.Invoke(new AN_PackageCheckResult { packageName = packageName, IsSucceeded = InstalledPackages.Contains(packageName) });
	}
}

public enum GADBannerSize { SMART_BANNER, MEDIUM_RECTANGLE }

public static class GADBannerIdFactory
{
	/// <summary>The id of the next banner; each new banner advances it.</summary>
	public static int nextId = 1;
}

public class GoogleMobileAdBanner
{
	public int id;
	public TextAnchor anchor;
	public GADBannerSize size;
	public bool IsOnScreen;
}

/// <summary>AdMob stand-in: the banners on screen and the loaded interstitial.</summary>
public class AndroidAdMobController : SA_Singleton<AndroidAdMobController>
{
	public string AdUnitId, InterstitialUnitId;
	public int InitCount, InterstitialsShown;
	public bool InterstitialLoaded;
	public readonly List<GoogleMobileAdBanner> Banners = new List<GoogleMobileAdBanner>();

	public void Init(string adUnitId)
	{
		AdUnitId = adUnitId;
		InitCount++;
		Debug.Log("AdMob: init " + adUnitId);
	}

	public GoogleMobileAdBanner CreateAdBanner(TextAnchor anchor, GADBannerSize size)
	{
		var banner = new GoogleMobileAdBanner { id = GADBannerIdFactory.nextId++, anchor = anchor, size = size, IsOnScreen = true };
		Banners.Add(banner);
		Debug.Log("AdMob: banner " + banner.id + " " + size + " at " + anchor);
		return banner;
	}

	public void DestroyBanner(int id)
	{
		foreach (var banner in Banners.FindAll(b => b.id == id))
		{
			banner.IsOnScreen = false;
			Banners.Remove(banner);
			Debug.Log("AdMob: banner " + id + " destroyed");
		}
	}

	public void StartInterstitialAd()
	{
		InterstitialLoaded = true;
		Debug.Log("AdMob: interstitial loaded");
	}

	public void SetInterstisialsUnitID(string id)
	{
		InterstitialUnitId = id;
		Debug.Log("AdMob: interstitial unit " + id);
	}

	public void ShowInterstitialAd()
	{
		Debug.Log(InterstitialLoaded ? "AdMob: interstitial shown" : "AdMob: no interstitial loaded");
		if (InterstitialLoaded)
			InterstitialsShown++;
		InterstitialLoaded = false;
	}
}

/// <summary>Android's share sheet stand-in: the shares started.</summary>
public static class AndroidSocialGate
{
	public static readonly List<(string caption, string message, Texture2D image)> Shares = new();

	public static void StartShareIntent(string caption, string message, Texture2D image, string packageNamePattern)
	{
		Shares.Add((caption, message, image));
		Debug.Log("Share: " + caption + " | " + message + " | " + image?.width + "x" + image?.height);
	}
}

/// <summary>Play Games sign-in stand-in: it connects at once and reports the player.</summary>
public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
	public static event Action<string> OnPlayerConnected;

	public void connect()
	{
		Debug.Log("Play Games: connected");
		OnPlayerConnected?.Invoke("player");
	}
}

/// <summary>Play Games stand-in: the calls it was asked, with their ids and scores.</summary>
public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
	public readonly List<string> Calls = new List<string>();

	void Record(string call)
	{
		Calls.Add(call);
		Debug.Log("Play Games: " + call);
	}

	public void ShowLeaderBoardById(string id) => Record("leaderboard " + id);
	public void SubmitScoreById(string id, int score) => Record("score " + id + " " + score);
	public void ShowAchievementsUI() => Record("achievements");
	public void UnlockAchievementById(string id) => Record("unlock " + id);
}

/// <summary>Google Analytics stand-in: the tracker and what it was sent.</summary>
public class AndroidGoogleAnalytics : SA_Singleton<AndroidGoogleAnalytics>
{
	public bool Tracking;
	public string TrackerID;
	public readonly List<string> Sent = new List<string>();

	public void StartTracking()
	{
		Tracking = true;
		Debug.Log("Analytics: tracking");
	}

	public void SetTrackerID(string id)
	{
		TrackerID = id;
		Debug.Log("Analytics: tracker " + id);
	}

	void Record(string sent)
	{
		Sent.Add(sent);
		Debug.Log("Analytics: " + sent);
	}

	public void SendView(string screen) => Record("view " + screen);
	public void SendEvent(string category, string action, string label) => Record("event " + category + "/" + action + "/" + label);
}
