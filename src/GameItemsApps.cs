/*
 * One entry in the list of apps that pay rubies once installed. Each item subscribes to the
 * package-check event shared by all items and ignores results for other packages. A click opens
 * the app's url, sets the item to waitfordownload, and re-checks the install four seconds later.
 * If that check finds the package installed, the item records it through GetRubiesController, pays
 * the bonus and shows a popup. It then becomes downloaded, which keeps it out of the visible list.
 */
using UnityEngine;

public class GameItemsApps : MonoBehaviour {

	public string Name;
	public string url;
	public string PackageName;
	[SerializeField] Sprite Avatar;
	[SerializeField] TextMesh nameTxt;
	[SerializeField] SpriteRenderer icon;

	[SerializeField] TextMesh bonusRubiesTxt;

	public enum StateApp{notchecked, downloaded, notdownloaded, waitfordownload};
	public StateApp state = StateApp.notchecked;

	public int _bonus;
	public int bonus
	{
		set
		{
			_bonus = value;
			SetBonusRubies();
		}
		get	{ return _bonus;		}
	}

	void SetBonusRubies()
	{
		bonusRubiesTxt.text = _bonus + "";
	}
	// Use this for initialization
	void Start () {
		// Subscribing before the first check ensures the reply to it is handled. OnDestroy removes
		// this handler.
		AndroidNativeUtility.OnPackageCheckResult += OnPackageCheckResult;
		SA_Singleton<AndroidNativeUtility>.instance.CheckIsPackageInstalled(PackageName);
	}
	
	// Update is called once per frame
	void Update () {
		// Every frame this overwrites the text the bonus setter wrote, so it always shows the
		// controller's current bonus.
		bonusRubiesTxt.text = GetRubiesController.instance.currentBonus + string.Empty;

	}

	void ButtonClick()
	{
		// Without a connection, the default "no internet" popup appears and the state stays
		// unchanged.
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			GetRubiesController.instance.ShowPopUp();

			return;
		}

		// A state other than notdownloaded hides this item in the ShowListItems call that follows.
		state = StateApp.waitfordownload;
		GetRubiesController.instance.ShowListItems();
		if (!string.IsNullOrEmpty(url))
        {
            Application.OpenURL(url);
        }
		
		Invoke("InvokeRecheckDownload", 4);

	}
	void InvokeRecheckDownload()
	{
		SA_Singleton<AndroidNativeUtility>.instance.CheckIsPackageInstalled(PackageName);
	}

	public void SetItem()
	{
		this.icon.sprite = Avatar;
		this.nameTxt.text = Name;

		SA_Singleton<AndroidNativeUtility>.instance.CheckIsPackageInstalled(PackageName);

	}

    void OnPackageCheckResult(AN_PackageCheckResult res)
	{
		// Every item gets every result, so only replies for this item's package are used.
		if(res.packageName != PackageName)
			return;
		
		if (res.IsSucceeded)
        {
            Debug.Log(res.packageName + " is installed on this device");


			// Only a confirmed install after a click pays out. An app already installed at startup
			// only becomes downloaded.
			if(state == StateApp.waitfordownload)
			{
				GetRubiesController.AddAppInDownloadedList(this.PackageName);
				GetRubiesController.instance.AddBonus();
				GetRubiesController.instance.ShowPopUp("You Add +" + GetRubiesController.instance.currentBonus + " Rubies") ;
			}
				

			state = StateApp.downloaded;
        }
        else
		{
			state = StateApp.notdownloaded;
            Debug.Log(res.packageName + " is not installed on this device");
        }
	}

	void OnDisable()
	{
	}

	void OnDestroy()
	{
		AndroidNativeUtility.OnPackageCheckResult -= OnPackageCheckResult;
	}


}
