/*
 * Static game data. The current score lives only in memory, while the sound flag and the best
 * score are stored in PlayerPrefs; sound defaults to on and best to 0.
 */
using UnityEngine;

public class DataManager
{
	private static string soundActiveName = "enableSound";
	private static string bestScoreName = "bestScore";

	private static int p_score = 0;

	public static bool m_firstTime = true;
	public static bool m_isSoundActive { get { return PlayerPrefs.GetInt(soundActiveName, 1) > 0; } set { PlayerPrefs.SetInt(soundActiveName, value ? 1 : 0); } }
	/// <summary>
	/// Setting a score above the stored best also writes it as the new best.
	/// </summary>
	public static int m_score { get { return p_score; } set { p_score = value; if (value > m_bestScore) { m_bestScore = value; } } }
	public static int m_bestScore { get { return PlayerPrefs.GetInt(bestScoreName, 0); } private set { PlayerPrefs.SetInt(bestScoreName, value); } }
}
