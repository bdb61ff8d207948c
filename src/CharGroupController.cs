/*
 * Shows the saved current level number in levelTxt and hides the youAreFalse text at start. Other
 * code reveals that text through the static instance set in Awake.
 */
using UnityEngine;

public class CharGroupController : MonoBehaviour {
	public TextMesh levelTxt;

	public TextMesh youAreFalse;

	public static CharGroupController instance;

	void Awake()
	{
		instance = this;

	}

	void Start () {
		levelTxt.text = GAME_DATA.GetCurrentLevel () + "";
		youAreFalse.gameObject.SetActive (false);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void ShowYouAreFalse()
	{
		youAreFalse.gameObject.SetActive (true);
	}

}
