/*
 * Runs the game through the example's host with xUnit. The constructor clears the engine's objects
 * and pending calls, saved prefs, installed packages, package-check handlers, the network setting
 * and the plugin's static Play Games flag, and sends console output into a per-test log that
 * assertions can search for lines such as OpenURL. Scenes come from Scenes.Load and input goes
 * through Program.Run as typed lines. Parallel runs are off because all of this state is static.
 * The SA_Singleton instances are never reset, so some tests take a starting count, clear a list or
 * read only the last entry.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts a fresh device and game, and runs it through the example's host.</summary>
public class GameTests
{
	readonly StringWriter log = new StringWriter();

	public GameTests()
	{
		Engine.Reset();
		PlayerPrefs.DeleteAll();
		AndroidNativeUtility.InstalledPackages.Clear();
		// A field-like event keeps its handlers in a private static field of the same name, and
		// nulling it drops handlers added in earlier tests.
		typeof(AndroidNativeUtility).GetField("OnPackageCheckResult", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		// Static, so Engine.Reset alone would carry it into the next test.
		TorritiaNativeAndroidPlugin.connectedGooglePlay = false;
		Console.SetOut(log);
	}

	/// <summary>
	/// Throws if no object has that name, and the component itself may still be null.
	/// </summary>
	static T Find<T>(string name) where T : Component => Engine.Objects.First(o => o.name == name).GetComponent<T>();
	static GameItemsApps App(int i) => Find<GameItemsApps>("App" + i);
	/// <summary>
	/// Calls Program.Run directly, not Main, so a throwing command fails the test instead of
	/// printing an error.
	/// </summary>
	static void Run(params string[] lines) => Array.ForEach(lines, Program.Run);

	[Fact]
	public void SavedLevelAndHighScore()
	{
		Assert.Equal(1, GAME_DATA.GetCurrentLevel());
		GAME_DATA.SetCurrentLevel(3);
		Assert.Equal(3, GAME_DATA.GetCurrentLevel());
		GAME_DATA.increateCurrentLevel(4);
		Assert.Equal(5, GAME_DATA.GetCurrentLevel());
		GAME_DATA.resetGame();
		Assert.Equal(1, GAME_DATA.GetCurrentLevel());
		GAME_DATA.SetHighScore(50);
		GAME_DATA.SetHighScore(20);
		Assert.Equal(50, GAME_DATA.GetHighScore());
	}

	[Fact]
	public void SavedRubiesClampAtZeroAndFlagsKeepTheirDefaults()
	{
		// Sent as typed commands: 30 minus 50 clamps at 0 rather than -20, as the line printed by
		// the call command shows.
		Run("call GAME_DATA.AddRubiesNumber 30", "call GAME_DATA.SubtractRubiesNumber 50", "call GAME_DATA.GetRubiesNumber");
		Assert.Contains("GAME_DATA.GetRubiesNumber = 0", log.ToString());
		GAME_DATA.AddRubiesNumber(30);
		GAME_DATA.SubtractRubiesNumber(10);
		Assert.Equal(20, GAME_DATA.GetRubiesNumber());
		Assert.True(GAME_DATA.Get_BOUNS_FIRST_LOGIN());
		GAME_DATA.Set_BOUNS_FIRST_LOGIN();
		Assert.False(GAME_DATA.Get_BOUNS_FIRST_LOGIN());
		Assert.Equal("NULL", GAME_DATA.GetTokentFacebook());
		GAME_DATA.SaveTokenFacebook("token");
		Assert.Equal("token", GAME_DATA.GetTokentFacebook());
	}

	[Fact]
	public void LevelScreenShowsTheCurrentLevelAndTheWrongAnswer()
	{
		GAME_DATA.SetCurrentLevel(7);
		Scenes.Load("Level");
		Assert.Equal("7", Find<TextMesh>("LevelText").text);
		var wrong = Find<TextMesh>("YouAreFalse").gameObject;
		// The wrong-answer text starts hidden until ShowYouAreFalse activates it.
		Assert.False(wrong.activeSelf);
		Run("call CharGroupController.ShowYouAreFalse");
		Assert.True(wrong.activeSelf);
	}

	[Fact]
	public void RubiesScreenListsAppsNeitherInstalledNorRewarded()
	{
		// quiz1 is installed on the device and quiz2 is already rewarded, so only App3 to App6
		// should be offered.
		AndroidNativeUtility.InstalledPackages.Add("com.example.quiz1");
		GetRubiesController.AddAppInDownloadedList("com.example.quiz2");
		GAME_DATA.AddRubiesNumber(40);
		Scenes.Load("GetRubies");
		// Before 3 seconds, every item waits off the list at (0, 10, 0).
		Assert.All(Enumerable.Range(1, 6), i => Assert.Equal(Vector3.up * 10, App(i).transform.localPosition));
		Run("wait 3");
		Assert.Equal(Vector3.up * 10, App(1).transform.localPosition);
		Assert.Equal(Vector3.up * 10, App(2).transform.localPosition);
		// Offered items are laid out from y 0 downward in steps of 1.5: App3 at 0, App4 at -1.5,
		// App5 at -3 and App6 at -4.5.
		Assert.All(Enumerable.Range(3, 4), i => Assert.Equal(new Vector3(0, -1.5f * (i - 3), 0), App(i).transform.localPosition));
		Assert.Equal("Quiz App 3", Find<TextMesh>("App3Name").text);
		Assert.NotNull(Find<SpriteRenderer>("App3Icon").sprite);
		Assert.Equal("250", Find<TextMesh>("App3Bonus").text);
		Assert.Equal("40", Find<TextMesh>("Coin").text);
		// An installed app counts as downloaded even though it was never rewarded.
		Assert.Equal(GameItemsApps.StateApp.downloaded, App(1).state);
		// A bare prefix of a saved package name does not count as downloaded.
		Assert.False(GetRubiesController.CheckIDDownloaded("com.example.quiz"));
	}

	[Fact]
	public void RubiesScreenListsAtMostFiveApps()
	{
		Scenes.Load("GetRubies");
		Run("wait 3");
		// With nothing installed, the first five take the slots 0, -1.5, -3, -4.5 and -6, and App6
		// stays off the list.
		Assert.All(Enumerable.Range(1, 5), i => Assert.Equal(new Vector3(0, -1.5f * (i - 1), 0), App(i).transform.localPosition));
		Assert.Equal(Vector3.up * 10, App(6).transform.localPosition);
	}

	[Fact]
	public void OfflineTapShowsThePopupForThreeSeconds()
	{
		Scenes.Load("GetRubies");
		// Offline, a tap shows the popup and opens no store page, and the item stays
		// notdownloaded.
		Run("wait 3", "offline", "tap App1");
		var popup = Find<Transform>("Popup").gameObject;
		Assert.True(popup.activeSelf);
		Assert.Equal("Disconect To The Internet", Find<TextMesh>("PopupMessage").text);
		Assert.Equal(GameItemsApps.StateApp.notdownloaded, App(1).state);
		Run("wait 2.9");
		Assert.True(popup.activeSelf);
		// The popup hides once 3 seconds have passed: it is still shown at 2.9 and gone at 3.0.
		Run("wait 0.1");
		Assert.False(popup.activeSelf);
		Assert.DoesNotContain("OpenURL", log.ToString());
	}

	[Fact]
	public void InstallingATappedAppPaysTheBonus()
	{
		Scenes.Load("GetRubies");
		Run("wait 3", "tap App1");
		// Online, the tapped App1 leaves the list and the rest close up, so App6 takes the fifth
		// slot at -6.
		Assert.Equal(Vector3.up * 10, App(1).transform.localPosition);
		Assert.Equal(new Vector3(0, -6, 0), App(6).transform.localPosition);
		Assert.Contains("OpenURL market://details?id=com.example.quiz1", log.ToString());
		// The app is installed on the device while the game waits, and within 5 seconds the
		// recheck finds it and pays 250 rubies.
		Run("install com.example.quiz1", "wait 5");
		Assert.Equal("250", Find<TextMesh>("Coin").text);
		Assert.Equal("You Add +250 Rubies", Find<TextMesh>("PopupMessage").text);
		Assert.True(GetRubiesController.CheckIDDownloaded("com.example.quiz1"));
		Assert.Equal("250", Find<TextMesh>("App2Bonus").text);
		GetRubiesController.AddAppInDownloadedList("com.example.quiz2");
		GetRubiesController.instance.AddBonus();
		// A second rewarded app brings the saved total to 550.
		Assert.Equal(550, GAME_DATA.GetRubiesNumber());
	}

	[Fact]
	public void AppNotInstalledByTheRecheckPaysNothing()
	{
		Scenes.Load("GetRubies");
		// App2 is tapped but never installed, so after the recheck nothing is paid and the item
		// returns to notdownloaded.
		Run("wait 3", "tap App2", "wait 5");
		Assert.Equal(0, GAME_DATA.GetRubiesNumber());
		Assert.Equal(GameItemsApps.StateApp.notdownloaded, App(2).state);
		Assert.False(GetRubiesController.CheckIDDownloaded("com.example.quiz2"));
	}

	[Fact]
	public void PlayButtonLoadsTheLevelScreenAndKeepsThePlugin()
	{
		GAME_DATA.SetCurrentLevel(4);
		Scenes.Load("GetRubies");
		var plugin = TorritiaNativeAndroidPlugin.instance;
		Run("tap Play");
		Assert.Equal("4", Find<TextMesh>("LevelText").text);
		// The GetRubies scene is gone, but the same plugin instance survives the load.
		Assert.DoesNotContain(Engine.Objects, o => o.name == "GetRubies");
		Assert.Same(plugin, Find<TorritiaNativeAndroidPlugin>("NativePlugin"));
	}

	[Fact]
	public void TapButtonSendsItsMessageClicksAndShrinks()
	{
		Scenes.Load("GetRubies");
		var click = SoundsController.instance.click_Sound;
		var item = App(1).transform;
		// Two taps at the same instant count once: one click sound, one state change, and the item
		// shrunk to 1/1.25 of its size.
		Run("tap App1", "tap App1");
		Assert.Equal(GameItemsApps.StateApp.waitfordownload, App(1).state);
		Assert.Equal(1, click.timesPlayed);
		Assert.Equal(Vector3.one / 1.25f, item.localScale);
		// After 0.2 seconds a tap is accepted again.
		Run("wait 0.2", "tap App1");
		Assert.Equal(2, click.timesPlayed);
		var play = Find<Transform>("Play");
		float least = 2, most = 0;
		// Samples the Play button's scale every 0.1 s for 2 s; it must pulse up to about 1.2 and
		// back down to about 1.
		for (int i = 0; i < 20; i++)
		{
			Run("wait 0.1");
			least = Math.Min(least, play.localScale.x);
			most = Math.Max(most, play.localScale.x);
		}
		Assert.InRange(most, 1.2f, 1.23f);
		Assert.InRange(least, 0.97f, 1f);
	}

	[Fact]
	public void PluginStartsOnceAndALaterCopyGoes()
	{
		var ads = AndroidAdMobController.instance;
		int inits = ads.InitCount;
		Scenes.Load("GetRubies");
		var plugin = TorritiaNativeAndroidPlugin.instance;
		// A second load builds a second plugin. The first one stays, the copy goes, and AdMob is
		// initialised only once.
		Scenes.Load("GetRubies");
		Assert.Equal(inits + 1, ads.InitCount);
		Assert.Equal("YOUR_BANNER_AD_UNIT_ID", ads.AdUnitId);
		Assert.Same(plugin, TorritiaNativeAndroidPlugin.instance);
		Assert.Single(Engine.Objects, o => o.name == "NativePlugin");
	}

	[Fact]
	public void ShowBannerReplacesTheNewestBanner()
	{
		Scenes.Load("GetRubies");
		var ads = AndroidAdMobController.instance;
		foreach (var (type, size, anchor) in new[] { ("rect_up", GADBannerSize.MEDIUM_RECTANGLE, TextAnchor.UpperCenter),
			("rect_down", GADBannerSize.MEDIUM_RECTANGLE, TextAnchor.LowerCenter), ("smart_bottom", GADBannerSize.SMART_BANNER, TextAnchor.LowerCenter) })
		{
			// Each banner type replaces the previous one, so exactly one banner is on screen, with
			// that type's size and anchor.
			Run("call TorritiaNativeAndroidPlugin.ShowBanner " + type);
			var banner = Assert.Single(ads.Banners);
			Assert.Equal((size, anchor), (banner.size, banner.anchor));
			Assert.Same(banner, TorritiaNativeAndroidPlugin.instance.banner);
		}
		Run("call TorritiaNativeAndroidPlugin.HideBanner");
		Assert.Empty(ads.Banners);
	}

	[Fact]
	public void InterstitialLoadsOnEverySecondRequest()
	{
		Scenes.Load("GetRubies");
		var ads = AndroidAdMobController.instance;
		// Cleared first, because the AdMob singleton keeps its state across tests.
		ads.InterstitialLoaded = false;
		int shown = ads.InterstitialsShown;
		Run("call TorritiaNativeAndroidPlugin.RequestInterstitial");
		Assert.False(ads.InterstitialLoaded);
		Run("call TorritiaNativeAndroidPlugin.RequestInterstitial");
		Assert.True(ads.InterstitialLoaded);
		Assert.Equal("YOUR_INTERSTITIAL_AD_UNIT_ID", ads.InterstitialUnitId);
		// Showing uses up the loaded interstitial, so the second show in a row displays nothing.
		Run("call TorritiaNativeAndroidPlugin.ShowInterstitial", "call TorritiaNativeAndroidPlugin.BackBtnShowInterstitial");
		Assert.Equal(shown + 1, ads.InterstitialsShown);
	}

	[Fact]
	public void ShareCapturesTheScreenAtTheEndOfTheFrame()
	{
		Scenes.Load("GetRubies");
		int shares = AndroidSocialGate.Shares.Count;
		Run("call TorritiaNativeAndroidPlugin.Share http://example.org/q1");
		Assert.StartsWith("event ", AndroidGoogleAnalytics.instance.Sent.Last());
		// Share sends its analytics event at once, but the share itself runs at the end of a
		// frame, so nothing is shared until a frame runs.
		Assert.Equal(shares, AndroidSocialGate.Shares.Count);
		Run("wait 0.1");
		var share = AndroidSocialGate.Shares.Last();
		Assert.EndsWith(" http://example.org/q1", share.message);
		Assert.Equal((Screen.width, Screen.height), (share.image.width, share.image.height));
		Run("call TorritiaNativeAndroidPlugin.TakeScreenShoot");
		var shot = (Texture2D)typeof(TorritiaNativeAndroidPlugin).GetField("screenShoot", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(TorritiaNativeAndroidPlugin.instance);
		Assert.Equal(Screen.width, shot.width);
	}

	[Fact]
	public void LoadPNGTakesTheFileSizeOrGivesNull()
	{
		string path = Path.Combine(Application.persistentDataPath, "test.png");
		File.Delete(path);
		Assert.Null(TorritiaNativeAndroidPlugin.LoadPNG(path));
		File.WriteAllBytes(path, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAMAAAACCAIAAAASFvFNAAAAC0lEQVR4nGNgwAQAABQAAX3+Hu4AAAAASUVORK5CYII="));
		var tex = TorritiaNativeAndroidPlugin.LoadPNG(path);
		Assert.Equal((3, 2), (tex.width, tex.height));
	}

	[Fact]
	public void PlayGamesCallsWaitForTheConnection()
	{
		Scenes.Load("GetRubies");
		var play = GooglePlayManager.instance;
		play.Calls.Clear();
		Run("offline", "call TorritiaNativeAndroidPlugin.LoginGooglePlay", "call TorritiaNativeAndroidPlugin.SubmitScore board 120");
		// Offline, sign-in does not connect, and calls made before a connection are dropped rather
		// than queued.
		Assert.Empty(play.Calls);
		Run("online", "call TorritiaNativeAndroidPlugin.LoginGooglePlay", "call TorritiaNativeAndroidPlugin.SubmitScore board 120",
			"call TorritiaNativeAndroidPlugin.ShowLeaderboard board", "call TorritiaNativeAndroidPlugin.ShowAchievements",
			"call TorritiaNativeAndroidPlugin.UnlockAchievement first");
		// Once connected, each call reaches Play Games in order.
		Assert.Equal(new[] { "score board 120", "leaderboard board", "achievements", "unlock first" }, play.Calls);
	}

	[Fact]
	public void AnalyticsTracksAndSendsScreens()
	{
		Scenes.Load("GetRubies");
		Run("call TorritiaNativeAndroidPlugin.StartGoogleAnalytics", "call TorritiaNativeAndroidPlugin.LogSceenToGoogleAnalytics Menu");
		var analytics = AndroidGoogleAnalytics.instance;
		Assert.True(analytics.Tracking);
		// Tracking starts with the game's configured tracker id, and screen names go out as views.
		Assert.Equal("UA-XXXXXXXX-X", analytics.TrackerID);
		Assert.Equal("view Menu", analytics.Sent.Last());
	}
}
