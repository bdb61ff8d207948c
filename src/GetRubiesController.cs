/*
 * Runs the screen that lists apps to install for rubies and shows the player's ruby total each
 * frame. Installed app ids are kept in PlayerPrefs as a comma-joined string, with a separate
 * counter. The bonus per install is 200 plus 50 for each install recorded so far. GameItemsApps
 * calls back here to refresh the list, record an install, pay the bonus and show a popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class GetRubiesController : MonoBehaviour {
	public List<GameItemsApps> Applist;
	public TextMesh coin;

	public static GetRubiesController instance;

	public Transform Popup;
	public TextMesh messagePopup;

	public int currentBonus = 200;


	void Awake()
	{
		instance = this;
	}

	// Use this for initialization
	void Start () {
		RefreshCurrentBonus();
		HidePopUp();
		ShowListItems();
		// A second pass after three seconds places items whose state changed after the first call.
		Invoke("ShowListItems", 3);
	}
	
	// Update is called once per frame
	void Update () {
		coin.text = string.Empty + GAME_DATA.GetRubiesNumber();
		
	}

	public void ShowListItems()
	{
        Debug.Log("ShowListItems");
		int count = 0;
		foreach (GameItemsApps item in Applist) {
			// Up to five eligible items are stacked at y = 0, -1.5, -3, -4.5 and -6. All others
			// are moved to y = 10.
			if(item.state == GameItemsApps.StateApp.notdownloaded && !CheckIDDownloaded(item.PackageName) && count < 5)
			{
				item.SetItem();
				item.transform.localPosition = new Vector3(0, -1.5f*count, 0);
				count++;
				
			}else
				item.transform.localPosition = Vector3.up*10;
				
			
		}
	}

	public static bool CheckIDDownloaded(string id)
	{
		string savedIds = PlayerPrefs.GetString("LISTOFDOWNLOADEDAPPID", string.Empty);
		if(savedIds == string.Empty)
			return false;
		// Ids must match exactly after splitting on commas. An empty saved string never matches.
		string[] listid = savedIds.Split(',');
		foreach (var item in listid) {
			if(item == id)
				return true;
		}

		return false;
	}

	/// <summary>
	/// Nothing checks for duplicates, so adding the same id twice stores it twice and raises the
	/// counter twice.
	/// </summary>
	public static void AddAppInDownloadedList(string id)
	{
		string listid = PlayerPrefs.GetString("LISTOFDOWNLOADEDAPPID", string.Empty);
		if(listid == string.Empty)
		{
			listid = id;
		} else{
			listid = listid + "," + id;
		}

		PlayerPrefs.SetString("LISTOFDOWNLOADEDAPPID", listid);

		int count = PlayerPrefs.GetInt("NUMLISTOFDOWNLOADEDAPPID", 0);
		count += 1;
		PlayerPrefs.SetInt("NUMLISTOFDOWNLOADEDAPPID", count);

	}
	/// <summary>
	/// The bonus is recomputed here after the install was recorded. With no earlier installs, the
	/// counter is already 1, so 250 is paid.
	/// </summary>
	public void AddBonus()
	{
		RefreshCurrentBonus();
		GAME_DATA.AddRubiesNumber(currentBonus);
	}
	public void RefreshCurrentBonus()
	{
		currentBonus = GetCurrentBonus();
	}

	public int GetCurrentBonus()
	{
		return 200 + 50*PlayerPrefs.GetInt("NUMLISTOFDOWNLOADEDAPPID", 0);
	}

	void PlayBtn()
	{
		LevelController.LoadNextLevel();
	}

	/// <summary>
	/// The text is set even when Popup is null. The hide call is always scheduled three seconds
	/// later.
	/// </summary>
	public void ShowPopUp(string message = "Disconect To The Internet")
	{
		messagePopup.text = message;
		if(Popup != null)
			Popup.gameObject.SetActive(true);

		Invoke("HidePopUp", 3);
	}
	
	void HidePopUp()
	{
		if(Popup != null)
			Popup.gameObject.SetActive(false);
	}
}
