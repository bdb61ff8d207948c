/*
 * Keeps a click AudioSource, and each Awake makes that behaviour the static instance.
 */
using UnityEngine;

public class SoundsController : MonoBehaviour {
	public AudioSource click_Sound;

	public static SoundsController instance;

	void Awake()
	{
		instance = this;
	}
}
