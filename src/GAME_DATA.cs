/*
 * Static helpers that read and write PlayerPrefs keys for the high score, current level, a token
 * string, the ruby count and a first-login flag. Nothing is saved to disk here; each call only
 * sets or reads a key. The current level defaults to 1 and resetGame puts it back to 1. Unset ruby
 * and high-score keys read as 0.
 */
using UnityEngine;

public class GAME_DATA : MonoBehaviour {

	public static string LeaderBoardID = "YOUR_LEADERBOARD_ID";

	#region HIGHSCORE
	public static int GetHighScore()
	{
		return PlayerPrefs.GetInt ("HighScore");
	}
	
	/// <summary>
	/// Keeps only the best score: a score equal to or lower than the stored one leaves the key
	/// unchanged.
	/// </summary>
	public static void SetHighScore(int score)
	{
		if(score > GetHighScore())
		{
			PlayerPrefs.SetInt ("HighScore",score);
		}
	}


    #endregion

    #region Level
    public static void increateCurrentLevel(int current)
    {
        PlayerPrefs.SetInt("CurrentLevel", 1 + current);
    }
    public static void SetCurrentLevel(int level)
	{
		PlayerPrefs.SetInt ("CurrentLevel",level);
		
	}
	
	public static int GetCurrentLevel()
	{
		return PlayerPrefs.GetInt ("CurrentLevel",1);
	}
	#endregion

	public static string GetTokentFacebook()
	{
		return PlayerPrefs.GetString ("TockentFacebook","NULL");
	}
	public static void SaveTokenFacebook(string tocken)
	{
		PlayerPrefs.SetString ("TockentFacebook", tocken);
	}
	
	
	
	public static void resetGame()
	{
		PlayerPrefs.SetInt ("CurrentLevel",1);
	}

	#region Coin
	public static int GetRubiesNumber()
	{
		return PlayerPrefs.GetInt ("RubiesNumber");
	}
	
	public static void SetRubiesNumber(int rubies)
	{
		PlayerPrefs.SetInt ("RubiesNumber",rubies);
	}
	#endregion


    #region FirstLogin
    /// <summary>
    /// True until Set_BOUNS_FIRST_LOGIN stores 1, because a missing key reads as the default 0.
    /// </summary>
    public static bool Get_BOUNS_FIRST_LOGIN()
    {
        return PlayerPrefs.GetInt("FIRST_LOGIN", 0) == 0;
    }
    public static void Set_BOUNS_FIRST_LOGIN()
    {
        PlayerPrefs.SetInt("FIRST_LOGIN", 1);
    }
    #endregion

    public static void AddRubiesNumber(int add)
    {
        SetRubiesNumber(GetRubiesNumber() + add);
    }


    /// <summary>
    /// Clamps at zero: with 30 rubies, subtracting 50 gives -20, so 0 is stored.
    /// </summary>
    public static void SubtractRubiesNumber(int subtract)
    {
        int re = GetRubiesNumber() - subtract;
        if (re < 0)
            re = 0;
        SetRubiesNumber(re);
    }

}
