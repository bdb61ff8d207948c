/*
 * A singleton that persists across scenes and wraps AdMob banners and interstitials, Google Play
 * sign-in, leaderboards and achievements, Google Analytics, and screenshot sharing through an
 * Android share intent. Awake keeps the first instance, destroys later copies, and sets a static
 * flag when a Play player connects. Every Play call except connecting does nothing until that flag
 * is set. Each banner method first destroys the banner at id nextId - 1 and then creates a new
 * one. OnGUI draws a close button over a rectangle banner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TorritiaNativeAndroidPlugin : MonoBehaviour {
	public bool isRectBanner = false;
	public enum TypeBanner{smart_bottom = 0, rect_up = 1, rect_down = 2};
	public static TorritiaNativeAndroidPlugin instance;
	public static bool connectedGooglePlay;
	bool recentlyIsRect;
	public GoogleMobileAdBanner banner;
	bool showHideAdButton;
	public GUIStyle admobButtonStyle;
	

	public float showbuttnHideAdmobDelayTime;
	public float autoHideAdmobTime;
	
	
	static bool ishasfile = false;
	private string message;

	//*************InterStitial AD*****************
	bool isShowIntertitial = false;
	string adUnitId = "YOUR_BANNER_AD_UNIT_ID";
	string interstitialUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";
	/// <summary>
	/// Random.Range(1,10) with ints returns 1 to 9, so values 1 to 3 pick a centred medium
	/// rectangle, a one-in-three chance, unless the previous banner was a rectangle. A rectangle
	/// schedules the close button and the auto-hide. Otherwise a bottom smart banner is shown and
	/// the flags are cleared.
	/// </summary>
	private static void ShowBanner(bool canRect = true)
	{
        AndroidAdMobController.instance.DestroyBanner(GADBannerIdFactory.nextId -1);

        TextAnchor TextPosition = TextAnchor.LowerCenter;
		GADBannerSize bannerType = GADBannerSize.SMART_BANNER;
		if(canRect && UnityEngine.Random.Range(1,10) < 4 && !instance.recentlyIsRect)
		{
			instance.recentlyIsRect = true;
			instance.isRectBanner = true;
			instance.Invoke("InvokeShow_HideAdmobBtn", instance.showbuttnHideAdmobDelayTime);
			instance.Invoke("AutoHideAdmob", instance.autoHideAdmobTime);
			bannerType  = GADBannerSize.MEDIUM_RECTANGLE;
			TextPosition = TextAnchor.MiddleCenter;
		}
		else
		{
			instance.recentlyIsRect = false;
			instance.isRectBanner = false;
			instance.showHideAdButton = false;
		}
		instance.banner = AndroidAdMobController.instance.CreateAdBanner(TextPosition,bannerType);
    }

	/// <summary>
	/// Picks the anchor and size from the enum only. No random choice is made and no close-button
	/// or auto-hide timers are started.
	/// </summary>
	public static void ShowBanner(TypeBanner type)
	{
        AndroidAdMobController.instance.DestroyBanner(GADBannerIdFactory.nextId - 1);

        TextAnchor TextPosition = TextAnchor.LowerCenter;
		GADBannerSize bannerType = GADBannerSize.SMART_BANNER;
		
		switch(type)
		{
			case TypeBanner.smart_bottom:
				TextPosition = TextAnchor.LowerCenter;
				bannerType = GADBannerSize.SMART_BANNER;
				break;
			case TypeBanner.rect_down:
				TextPosition   = TextAnchor.LowerCenter;
				bannerType     = GADBannerSize.MEDIUM_RECTANGLE;
				break;
			case TypeBanner.rect_up:
				TextPosition   = TextAnchor.UpperCenter;
				bannerType     = GADBannerSize.MEDIUM_RECTANGLE;
				break;
			}        

		instance.banner = AndroidAdMobController.instance.CreateAdBanner(TextPosition, bannerType);

    }

    /// <summary>
    /// The close button appears only if the banner is still on screen when the delay ends.
    /// </summary>
    void InvokeShow_HideAdmobBtn()
	{
		if(banner.IsOnScreen)
			showHideAdButton = true;
	}
	void InvokeHide_HideAdmobBtn()
	{
		showHideAdButton = false;
	}
	

	/// <summary>
	/// Replaces a visible rectangle with a smart banner through ShowBanner(false), which clears
	/// recentlyIsRect. The line after this sets it again, so the next random pick cannot be a
	/// rectangle.
	/// </summary>
	void AutoHideAdmob()
	{
		if(isRectBanner && banner.IsOnScreen)
		{
			ShowBanner(false);
		}
		
		instance.recentlyIsRect = true;
	}
	
	public static void HideBanner()
    {
        AndroidAdMobController.instance.DestroyBanner(GADBannerIdFactory.nextId - 1);
    }
	
	void Awake()
	{
        if(instance == null)
		{
            DontDestroyOnLoad(gameObject);
			instance = this;
			AndroidAdMobController.instance.Init(adUnitId);
			// The flag is set only here. Nothing shown sets it back to false.
			GooglePlayConnection.OnPlayerConnected += player => connectedGooglePlay = true;
        } else if(instance != this)
		{
			Destroy(gameObject);
		}
    }

    /// <summary>
    /// ishasfile is set by LoadPNG, which turns on these labels showing the path stored by
    /// PostScreenshot2.
    /// </summary>
    void OnGUI()
	{	if(ishasfile)
		{
			GUI.Label(new Rect(10, 10, 500, 50), "have file");
			GUI.Label(new Rect(10, 50, 500, 50), message);
		}
		
		
		if(showHideAdButton)
		{
			// Integer division, then the larger side is used: at 1080x1920, 1920/14 gives a
			// 137-pixel button.
			float buttonSize = Screen.width/14;
			if(Screen.height > Screen.width)
				buttonSize = Screen.height/14;
			if(GUI.Button(new Rect(4, 4, buttonSize, buttonSize), string.Empty, admobButtonStyle))
			{
				// Hides the button after 0.2 s. Clearing isRectBanner stops AutoHideAdmob from
				// putting a smart banner back.
				Invoke("InvokeHide_HideAdmobBtn", 0.2f);
				isRectBanner = false;
				HideBanner();
			}
		}
	}
	
	//--------ADMOB InterStitial AD-----------
	public void RequestInterstitial()
	{
		// The counter is raised before it is tested. Call one leaves it at 1 and returns false.
		// Call two reaches 2, resets it and loads an ad. So every second call loads one.
		AddTimeShowInterstitial();
		isShowIntertitial = GetTimeShowInterstitial(2);
        if (isShowIntertitial)
        {
            AndroidAdMobController.instance.StartInterstitialAd();
            AndroidAdMobController.instance.SetInterstisialsUnitID(interstitialUnitId);

        }	
		
	}

	public void ShowInterstitial()
	{
        AndroidAdMobController.instance.ShowInterstitialAd();
	}
	
	public void BackBtnShowInterstitial()
	{
        AndroidAdMobController.instance.ShowInterstitialAd();
    }



	static string trackerID = "UA-XXXXXXXX-X";

	string ShareAppEventName = "Quiz Soccers Player";
	
	/// <summary>
	/// The counter is stored in PlayerPrefs, so the count carries over between sessions.
	/// </summary>
	public bool GetTimeShowInterstitial(int condistionTime = 2)
	{
		
		if(PlayerPrefs.GetInt("TimeShowInterstitial00") >= condistionTime)
		{
			PlayerPrefs.SetInt("TimeShowInterstitial00",0);
			return true;
		}
		else
		{
			return false;
		}
		
	}
	private void AddTimeShowInterstitial()
	{
		PlayerPrefs.SetInt("TimeShowInterstitial00",PlayerPrefs.GetInt("TimeShowInterstitial00")+1);
	}



    Texture2D screenShoot;

	bool isTakedScreenShoot = false;

   /// <summary>
   /// Reads the whole current frame into an RGB24 texture without mipmaps. Apply uploads the
   /// pixels.
   /// </summary>
   Texture2D ScreenShoot()
    {

        Texture2D ScreenShootTk = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        ScreenShootTk.ReadPixels(new Rect(0.0f, 0.0f, Screen.width, Screen.height), 0, 0);
        ScreenShootTk.Apply();
        return ScreenShootTk;
    }

	public void TakeScreenShoot()
	{
		screenShoot = ScreenShoot();
		isTakedScreenShoot = screenShoot != null;
	}

	/// <summary>
	/// The screenshot is saved under a relative name, while the read uses the persistentDataPath
	/// path. If the file is missing after the one-second wait, LoadPNG returns null and that null
	/// goes to the share intent.
	/// </summary>
	IEnumerator PostScreenshot2(string caption, string message) {
        yield return null;
        string fileName = "ScreenShot.png";
		string path = System.IO.Path.Combine(Application.persistentDataPath, fileName);
		Debug.Log(path);

		this.message = path;

        Application.CaptureScreenshot(fileName);
		yield return new WaitForSeconds(1.0f);

        Texture2D tex = LoadPNG(path);

        yield return new WaitForSeconds(0.4f);

        AndroidSocialGate.StartShareIntent(caption, message, tex, string.Empty);

        Destroy(tex);
    }

	/// <summary>
	/// Returns null when the file does not exist. On success it also sets the static ishasfile flag
	/// that OnGUI reads.
	/// </summary>
	public static Texture2D LoadPNG(string filePath) {
 
             Texture2D tex = null;
 
			if( System.IO.File.Exists(filePath) )
            {
                byte[] fileData = System.IO.File.ReadAllBytes(filePath);
                tex = new Texture2D(Screen.width, Screen.height);
                tex.LoadImage(fileData); //..this will auto-resize the texture dimensions.
				Debug.Log("have file");
				ishasfile = true;
            }
             return tex;
         }
		 
		 
		 
		 
		 
	IEnumerator PostScreenshot(string caption, string message)
    {
     // wait till the end of frame, since that's when all
     // the UI will be drawn and we can screenshot it.
     yield return new WaitForEndOfFrame();
                    

     // get screen dimensions
     int width = Screen.width;
     int height = Screen.height;

     // create a new Texture2D to contain the screenshot
     // as RBG24 -- drop Alpha channel of the image
     Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);

     // take screenshot and apply it to texture
     tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
     tex.Apply();
	 
	 // The texture is destroyed right after this call returns, in the same frame.
	 AndroidSocialGate.StartShareIntent(caption, message, tex, string.Empty);

     Destroy(tex); // avoid memory leaks
    }
    /// <summary>
    /// The analytics event is sent at once, before the coroutine takes the screenshot at the end of
    /// the frame.
    /// </summary>
    public void Share(string url)
    {
		
		StartCoroutine (PostScreenshot ("Quiz Soccers Player", "Hey Guys! Help Help Me! Who is this ? "+url));
		AndroidGoogleAnalytics.instance.SendEvent (ShareAppEventName + "Share","Share",ShareAppEventName + "Share");
    }






	//---------Google Play services----------
	public static void LoginGooglePlay()
	{
		//If the tablet has internet
		if(Application.internetReachability != NetworkReachability.NotReachable)
		{
			// With no network, nothing is attempted, so connectedGooglePlay stays false.
			GooglePlayConnection.instance.connect();
		}
	}
	
	public static void ShowLeaderboard(string leaderboardID)
	{
		// Each of these Play calls returns silently until a player has connected.
		if(!connectedGooglePlay)
			return;	
		GooglePlayManager.instance.ShowLeaderBoardById(leaderboardID);
	}
	
	public static void SubmitScore(string leaderboardID, int score)
	{
		if(!connectedGooglePlay)
			return;
		GooglePlayManager.instance.SubmitScoreById(leaderboardID,score);
	}
	
	public static void ShowAchievements()
	{
		if(!connectedGooglePlay)
			return;
		GooglePlayManager.instance.ShowAchievementsUI();
	}
	
	public static void UnlockAchievement(string AchievementID)
	{
		if(!connectedGooglePlay)
			return;
		GooglePlayManager.instance.UnlockAchievementById(AchievementID);
	}
	
	public static void StartGoogleAnalytics()
	{
		
		AndroidGoogleAnalytics.instance.StartTracking();
		AndroidGoogleAnalytics.instance.SetTrackerID(trackerID);
		
	}
	
	public static void LogSceenToGoogleAnalytics(string sceenName)
	{		
		AndroidGoogleAnalytics.instance.SendView(sceenName);
	}
}
