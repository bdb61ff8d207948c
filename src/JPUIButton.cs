/*
 * Pulses the object's scale while idle and, on mouse release, sends the configured method name to
 * a controller object, plays a click sound and briefly shrinks. The clicked flag blocks repeat
 * clicks and pauses pulsing until the shrink ends.
 */
using UnityEngine;
using System.Collections;

public class JPUIButton : MonoBehaviour
{
	// Use this for initialization
	void Start() {
		// The captured base scale is multiplied by both the pulse and the shrink.
		scale = transform.localScale;
	}
	
	// Update is called once per frame
	void Update() {
		ChangScale();
	}
	
	private void ChangScale() {
		if (isAutoChangeScale && !clicked) {
			// At a quarter per second, rising from 1 to 1.2 takes about 0.8 seconds.
			if(scaleTimes <= 1f && !isIncreateScale)
				isIncreateScale = true;
			else if(scaleTimes >= 1.2f && isIncreateScale)
				isIncreateScale = false;
			
			if(isIncreateScale)
				scaleTimes += Time.deltaTime/4;
			else
				scaleTimes -= Time.deltaTime/4;
			transform.localScale = scale*scaleTimes;
		}
	}

	[SerializeField]
	private GameObject ControllerOBJ;
	
	[SerializeField]
	private string MethodName;

	public bool isTapButtonSounds = false;

	[SerializeField]
	private bool changeScaleWhenClick = true;

	private bool clicked = false;

	private Vector3 scale = Vector3.one;
	private float scaleTimes = 1f;

	public bool isAutoChangeScale;
	private bool isIncreateScale;

	void OnMouseUp() {
		Debug.Log("Click " + this.gameObject.name);

		if(clicked) {
			return;
		}
		
		clicked = true;
		if (ControllerOBJ != null && MethodName != null) {
			ControllerOBJ.SendMessage(MethodName);
		}

		if (SoundsController.instance != null)
			SoundsController.instance.click_Sound.Play ();

		if(changeScaleWhenClick)
			StartCoroutine(ShrinkOnClick());
		else
			clicked = false;
	}

	IEnumerator ShrinkOnClick() {
		// 1/1.25 gives 80% of the base scale for 0.2 seconds.
		transform.localScale = scale/1.25f;
		yield return new WaitForSeconds (0.2f);
		transform.localScale = scale;
		clicked = false;
	}
}
