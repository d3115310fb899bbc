/*
 * Keeps saved progress and options in static fields. Init loads them from PlayerPrefs, or writes
 * the defaults when no save exists; until Init runs, the getters return those defaults. Highscore
 * and unlocked level are written only when they increase, and each toggle writes only its own key.
 * WorldTypesToLevel turns a pair of world types back into a level number, using a table built by
 * the static constructor.
 */
using UnityEngine;

public static class Settings {

	/// <summary>
	/// Filled from the rule of Game.InitGame and Game.LevelUp: level L shows top world type
	/// floor(L/2)*2 and side world type floor((L+1)/2)*2+1, for L from 0 to 10.
	/// </summary>
	private static int[,] levelNumbers = new int[6, 6];

	/// <summary>
	/// Each level L goes to cell [L/2, (L+1)/2] with integer division, e.g. 5 to [2,3]; cells no
	/// level reaches stay 0.
	/// </summary>
	static Settings() {
		for (int level = 0; level < 11; level++) {
			levelNumbers[level / 2, (level + 1) / 2] = level;
		}
	}
	
	// Default settings
	private static int dataActive = 0;
	private static int dataHighscore = 0;
	private static int dataLevelsUnlocked = 0;
	private static int dataMusicOn = 1;
	private static int dataSFXOn = 1;
	private static int dataDifficulty = 1;

	public static void Init() {
		// Only WriteData sets this key, and it writes every other key at the same time, so its
		// presence means all of them exist.
		if (PlayerPrefs.HasKey("active")) {
	    	// Load data
	    	dataLevelsUnlocked = PlayerPrefs.GetInt("levelsUnlocked");
			dataHighscore = PlayerPrefs.GetInt("highscore");
			dataMusicOn = PlayerPrefs.GetInt("musicOn");
			dataSFXOn = PlayerPrefs.GetInt("sfxOn");
			dataDifficulty = PlayerPrefs.GetInt("difficulty");
	    	Debug.Log("Data read.");
		} else {
			Debug.Log("No savegame available. Creating new.");
			// Create one and save defaults
	    	WriteData();
	    }
	}
	
	/// <summary>
	/// Inverts the table: top type 4 gives row 2 and side type 7 gives column 3, returning level 5.
	/// Odd top types and even side types round down, and types of 12 or more fall outside the 6x6
	/// table and throw.
	/// </summary>
	public static int WorldTypesToLevel(int topType, int sideType) {
		int topWorld = (int)(topType * 0.5f);
		int sideWorld = (int)((sideType - 1) * 0.5f);
		return levelNumbers[topWorld, sideWorld];
	}
	
	public static void UnlockLevel(int level) {
		// Only raises the stored level, so finishing an earlier level again keeps the highest one.
		if (level > dataLevelsUnlocked) {
			dataLevelsUnlocked = level;
			Debug.Log("Level " + level + " unlocked. Data saved.");
			WriteData();
		}
	}
	
	public static bool SaveHighscore(int newScore) {
		// A tie or lower score returns false and writes nothing.
		if (newScore > dataHighscore) {
			dataHighscore = newScore;
			WriteData();
			return true;
		}
		return false;
	}
	
	public static int GetHighscore() {
		return dataHighscore;
	}
	
	public static int GetMaxLevel() {
		return dataLevelsUnlocked;
	}
	
	public static int GetMusicOn() {
		return dataMusicOn;
	}
	
	public static int GetSFXOn() {
		return dataSFXOn;
	}
	
	public static int GetDifficulty() {
		return dataDifficulty;
	}
	
	public static int ToggleMusicOn() {
		// Any stored value other than 1 flips to 1.
		dataMusicOn = (dataMusicOn == 1) ? 0 : 1;
		PlayerPrefs.SetInt("musicOn", dataMusicOn);
		return dataMusicOn;
	}
	
	public static int ToggleSFXOn() {
		dataSFXOn = (dataSFXOn == 1) ? 0 : 1;
		PlayerPrefs.SetInt("sfxOn", dataSFXOn);
		return dataSFXOn;
	}
	
	public static int ToggleDifficulty() {
		// Cycles 0, 1, 2, 0; a value above 2 wraps to 0.
		dataDifficulty = (dataDifficulty >= 2) ? 0 : (dataDifficulty+1);
		PlayerPrefs.SetInt("difficulty", dataDifficulty);
		return dataDifficulty;
	}
	
	/// <summary>
	/// Writes every field plus the active marker that Init checks for.
	/// </summary>
	private static void WriteData() {
		Debug.Log("Writing data.");
		PlayerPrefs.SetInt("levelsUnlocked", dataLevelsUnlocked);
		PlayerPrefs.SetInt("active", 1);
		PlayerPrefs.SetInt("highscore", dataHighscore);
		PlayerPrefs.SetInt("musicOn", dataMusicOn);
		PlayerPrefs.SetInt("sfxOn", dataSFXOn);
		PlayerPrefs.SetInt("difficulty", dataDifficulty);
	}
}
