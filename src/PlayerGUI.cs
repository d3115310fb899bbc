/*
 * Draws the in-game HUD through GUITexture and GUIText elements: two item bars that grow outward
 * from the screen centre as items are collected, two enemy energy bars in the same row, tutorial
 * and credit text, pause text and the game-over score. SetScore latches a flag when a side reaches
 * the per-level item count. Update reads those flags to pulse the full bar, or both enemy bars
 * once both sides are full. ShowEnemyBar and Reset clear the flags. InitGame shows the bars and
 * sets their width from the level, and UpdateGameOverScore hides them again.
 */
using UnityEngine;

public class PlayerGUI : MonoBehaviour {
	public Game game;
	public Player player;
	public GUITexture itemBarBackground;
	public GUITexture itemBarLeft;
	public GUITexture itemBarRight;
	public GUITexture enemyBarLeft;
	public GUITexture enemyBarRight;
	public GUIText score;
	private int cameraBorder;
	private int border;
	private int cameraSize;
	private float scale;
	private GUISkin skin;
	
	public GUIText pauseText;
	public GUIText totalScoreText;
	public GUIText highscoreText;
	public GUIText pressXToContinue;
	public GameObject gameOverObject;
	/// <summary>
	/// Half-grey, half-alpha base tint that Update multiplies by a pulse factor and that InitGame
	/// and Reset restore.
	/// </summary>
	private Color standardColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	public GUIText tutorialText;
	/// <summary>
	/// ShowTutorial indexes this array directly, so only indices 0 to 10 are valid.
	/// </summary>
	private string[] tutorialTextString = {
		"PRESS [X] TO SWITCH\nTO THE SIDE VIEW",
		"PRESS [X] AGAIN\nTO SWITCH TO\nTHE TOP VIEW",
		"FILL THE TWO BARS\nAT THE TOP BY\nCOLLECTING THINGS\n[X]",
		"GOOD LUCK [X]",
		"ART",
		"MUSIC",
		"PROGRAMMING",
		"BY",
		
		"JORDAN SAMPLE",
		"THANKS FOR PLAYING",
		"GOODBYE"
	};
	/// <summary>
	/// Set by SetScore and cleared only by ShowEnemyBar and Reset; Update uses them to choose which
	/// bars pulse.
	/// </summary>
	private bool leftBarFull;
	private bool rightBarFull;
	
	/// <summary>
	/// Full width of the bar background in viewport units; every bar width in SetScore and
	/// ShowEnemyBar is a fraction of it.
	/// </summary>
	private float energyBarXScale = 0.12f;


	// Use this for initialization
	void Start () {
		skin = game.skin;
		// Font size follows the sum of screen width and height, e.g. 1280+720=2000 gives 60, and
		// the continue prompt gets 48.
		int smallFontSize = (int)(0.03f * (Screen.width + Screen.height));
		tutorialText.fontSize = smallFontSize;
		pressXToContinue.fontSize = (int)(smallFontSize * 0.8f);
	}
	
	public void SetScreenProperties(int cameraBorder, int cameraSize, float scale) {
		this.cameraBorder = cameraBorder;
		this.cameraSize = cameraSize;
		this.scale = scale;
		// Five percent of screen height, e.g. 36 at a height of 720.
		border = (int)(Screen.height * 0.05);
	}

	void Update() {
		if (leftBarFull && rightBarFull) {
			// The factor 0.9 plus 0.2·sin(20t) swings brightness between 0.7 and 1.1 of the base
			// colour; both bars full takes priority over a single full bar.
			enemyBarLeft.color = (Mathf.Sin(Time.time * 20) * 0.2f + 0.9f) * standardColor;
			enemyBarRight.color = (Mathf.Sin(Time.time * 20) * 0.2f + 0.9f) * standardColor;
		} else if (leftBarFull) {
			itemBarLeft.color = (Mathf.Sin(Time.time * 20) * 0.2f + 0.9f) * standardColor;
		} else if (rightBarFull) {
			itemBarRight.color = (Mathf.Sin(Time.time * 20) * 0.2f + 0.9f) * standardColor;
		}
	}
	
	/// <summary>
	/// Re-enables everything UpdateGameOverScore hid and doubles the bar width from level 11 on, so
	/// SetScore calls made afterwards use the new width.
	/// </summary>
	public void InitGame(int level) {
		ShowGameOver(false);
		itemBarLeft.enabled = true;
		itemBarRight.enabled = true;
		enemyBarLeft.enabled = true;
		enemyBarRight.enabled = true;
		itemBarBackground.enabled = true;
		energyBarXScale = (level >= 11) ? 0.24f : 0.12f;
		itemBarBackground.transform.localScale = new Vector3(energyBarXScale, itemBarBackground.transform.localScale.y, itemBarBackground.transform.localScale.z);
		itemBarLeft.color = standardColor;
		itemBarRight.color = standardColor;
	}
	
	public void ShowTutorial(int i) {
		tutorialText.text = tutorialTextString[i];
		float x;
		// Odd entries sit on the right at x 0.75 in black, and even ones on the left at 0.25 in
		// white.
		if (i % 2 == 1) {
			x = 0.75f;
			tutorialText.color = Color.black;
		} else {
			x = 0.25f;
			tutorialText.color = Color.white;
		}
		tutorialText.transform.localPosition = new Vector3(x, 100.5f, 0);
		tutorialText.enabled = true;
	}
	
	public void HideTutorial() {
		tutorialText.enabled = false;
	}
	
	public void Pause(bool b) {
		pauseText.enabled = b;
	}
	
	/// <summary>
	/// Shows the stored highscore, so Settings.SaveHighscore must run first for a new record to
	/// appear here. The bars and tutorial stay hidden until InitGame.
	/// </summary>
	public void UpdateGameOverScore(int s) {
		totalScoreText.text = "" + s;
		highscoreText.text = "" + Settings.GetHighscore();
		itemBarLeft.enabled = false;
		itemBarRight.enabled = false;
		enemyBarLeft.enabled = false;
		enemyBarRight.enabled = false;
		itemBarBackground.enabled = false;
		HideTutorial();
	}
	
	public void ShowGameOver(bool b) {
		pressXToContinue.enabled = b;
	}
	
	/// <summary>
	/// Each width is 0.475 of the background times the clamped fill ratio; e.g. 5 of 10 items at
	/// scale 0.12 gives 0.12·0.2375=0.0285. The left centre moves left of 0.498 by half of 95% of
	/// that width, and the right bar mirrors this from 0.502, so both grow outward.
	/// </summary>
	public void SetScore(int left, int right) {
		int maxItems = game.perLevelItems;
		float widthScale = 0.475f * Mathf.Min(left, maxItems) / maxItems;
		itemBarLeft.transform.localScale = new Vector3(energyBarXScale * widthScale, itemBarBackground.transform.localScale.y, itemBarBackground.transform.localScale.z);
		itemBarLeft.transform.position = new Vector3(0.498f - energyBarXScale * widthScale * 0.5f * 0.95f, itemBarLeft.transform.position.y, itemBarLeft.transform.position.z);
		
		widthScale = 0.475f * Mathf.Min(right, maxItems) / maxItems;
		itemBarRight.transform.localScale = new Vector3(energyBarXScale * widthScale, itemBarBackground.transform.localScale.y, itemBarBackground.transform.localScale.z);
		itemBarRight.transform.position = new Vector3(0.502f + energyBarXScale * widthScale * 0.5f * 0.95f, itemBarRight.transform.position.y, itemBarRight.transform.position.z);
		
		// The flags latch, and a later smaller count does not clear them.
		if (left >= maxItems) {
			leftBarFull = true;
		}
		if (right >= maxItems) {
			rightBarFull = true;
		}
	}
	
	/// <summary>
	/// The item bars collapse to zero width. Each enemy bar spans at most half the background, and
	/// its centre shifts by half its width; e.g. topEnergy 1 at scale 0.12 gives width 0.057
	/// centred at 0.4695. The y and z positions are taken from the item bars so both rows line up.
	/// </summary>
	public void ShowEnemyBar(float topEnergy, float sideEnergy, bool endBoss) {
		
		itemBarLeft.transform.localScale = new Vector3(0, itemBarBackground.transform.localScale.y, itemBarBackground.transform.localScale.z);
		itemBarRight.transform.localScale = new Vector3(0, itemBarBackground.transform.localScale.y, itemBarBackground.transform.localScale.z);
		
		enemyBarLeft.transform.localScale = new Vector3(energyBarXScale * topEnergy * 0.95f * 0.5f, itemBarBackground.transform.localScale.y, itemBarBackground.transform.localScale.z);
		enemyBarLeft.transform.position = new Vector3(0.498f - energyBarXScale * topEnergy * 0.25f * 0.95f, itemBarLeft.transform.position.y, itemBarLeft.transform.position.z);
		enemyBarRight.transform.localScale = new Vector3(energyBarXScale * sideEnergy * 0.95f * 0.5f, itemBarBackground.transform.localScale.y, itemBarBackground.transform.localScale.z);
		enemyBarRight.transform.position = new Vector3(0.502f + energyBarXScale * sideEnergy * 0.25f * 0.95f, itemBarRight.transform.position.y, itemBarRight.transform.position.z);
		
		// Clearing the flags stops Update from pulsing either kind of bar.
		leftBarFull = false;
		rightBarFull = false;
	}

	/// <summary>
	/// Sets all four bars to zero width and gives the item bars the base tint, ready for a new
	/// round of SetScore calls.
	/// </summary>
	public void Reset() {
		leftBarFull = false;
		rightBarFull = false;
		itemBarLeft.transform.localScale = new Vector3(0, itemBarBackground.transform.localScale.y, itemBarBackground.transform.localScale.z);
		itemBarRight.transform.localScale = new Vector3(0, itemBarBackground.transform.localScale.y, itemBarBackground.transform.localScale.z);		
		enemyBarLeft.transform.localScale = new Vector3(0, itemBarBackground.transform.localScale.y, itemBarBackground.transform.localScale.z);
		enemyBarRight.transform.localScale = new Vector3(0, itemBarBackground.transform.localScale.y, itemBarBackground.transform.localScale.z);
		itemBarLeft.color = standardColor;
		itemBarRight.color = standardColor;
	}
}
