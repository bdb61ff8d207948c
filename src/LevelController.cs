using UnityEngine;

public class LevelController {
	public static void LoadNextLevel()
	{
		// The level screen shows GAME_DATA's current level.
		Application.LoadLevel("Level");
	}
}
