/*
 * Drives the game's screens as a state machine: Update advances the current State every frame, and
 * the public methods switch states or start effects. One shared animationFloat paces every
 * transition. It falls from 1 for the slides into level select and into play, and rises for the
 * eyes, game-over and completion animations; the methods that enter those states set it first.
 * Start must run before anything else, because it fetches both cameras and builds the two square
 * viewport rectangles that every slide and shake offsets from.
 */
#define UNITY_4_3

using UnityEngine;
using System.Linq;
using System;

public class Game : MonoBehaviour {
	private enum State {
		LOADING_SCREEN, TITLE_SCREEN, STARTING_GAME, PLAYING, PAUSED, GAME_OVER, REPLAY, TO_LEVEL_SELECT, LEVEL_SELECT, EYES, GAME_COMPLETED
	};
	
	public int MAX_OBSTACLES;
	[HideInInspector] public float speed;
	[HideInInspector] public int WORLDS_OFFSET = 100;
	[HideInInspector] public int CAMERA_SIZE = 8;
	public GameObject[] levelBox;
	public CameraMan cameraMan;
	public GameObject sideview;
	public GameObject topdown;
	public ObstacleManager obstacleManager;
	public Player player;
	public Sound sound;
	public Transform camerasTransform;
	public WorldManager worldManager;
	public Color[] eyeColorPalette;
	public Font smallFont, mediumFont, bigFont;
	public GUISkin skin;
	public GameObject titleScreenObject;
	public Transform eyesTransform;
	public Transform paneuropaTransform;
	public Transform paneuropaBackgroundTransform;
	public Transform levelContainerTransform;
	public Transform startScreenParticleTransform;
	public GameObject optionsContainer;
	public GUIText optionsTextMusic, optionsTextSFX, optionsTextDifficulty, optionsTextHelp, optionsTextLevel;
	
	[HideInInspector] public Font font;
	public PlayerGUI playerGUI;
	
	private int sideWorldType = 1;
	private int topWorldType = 0;
	public readonly int perLevelItems = 18;
	
	private Camera sideviewCamera, topdownCamera;
	private float scale;
	[HideInInspector] public int cameraWidth;
	/// <summary>
	/// Starts at the enum default LOADING_SCREEN, which Update has no case for, so nothing runs
	/// until InitMainMenu sets TITLE_SCREEN.
	/// </summary>
	private State state;
	private Rect topDownRectangle;
	private Rect sideViewRectangle;
	private float animationFloat;
	private Vector2 eyeOffset;
	private int level;
	private float topCameraShake, sideCameraShake;
	/// <summary>
	/// Highest unlocked level index, reread from Settings by ShowLevelSelect; boxes above it are
	/// locked.
	/// </summary>
	private int maxLevel;
	/// <summary>
	/// Allows one step per stick push in level select; it clears only when both axes are back
	/// within 0.01 of zero.
	/// </summary>
	private bool buttonDown;
	/// <summary>
	/// 0 selects the level row; -1, -2 and -3 select the music, SFX and difficulty options.
	/// </summary>
	private int optionsCursor;
	private bool firstTutorialShown;
	
	public Material levelActiveMaterial, levelInactiveMaterial, levelLockedMaterial;

	/// <summary>
	/// Entries match the inputs LEVEL_SELECT passes in: 0 positive vertical, 1 right, 2 negative
	/// vertical, 3 left, so the sequence is that four-step pattern three times.
	/// </summary>
	private int[] cheatCode = new int[]{0, 2, 1, 3, 0, 2, 1, 3, 0, 2, 1, 3}; 
	private int cheatCodeIndex;
	
	void Start() {
		int width = Screen.width; int height = Screen.height;
		
		Settings.Init();
		
		sideviewCamera = sideview.camera;
		topdownCamera = topdown.camera;
		
		// Two square viewports share the width with three gaps of width/48: at 960 pixels the gap
		// is 20 and each camera is (960 - 60) * 0.5 = 450 wide and tall.
		int gap = (int)(width / 48f);
		cameraWidth = (int)((width - 3 * gap) * 0.5f);
		
		if (width < 500) {
			font = smallFont;
		}
		else if (height < 1500) {
			font = mediumFont;
		}
		else {
			font = bigFont;
		}
	
		skin.font = font;
		
		// Top-down view is left after one gap, side view right after two gaps and one camera; both
		// are centred vertically, e.g. y = 45 at height 540.
		topDownRectangle = new Rect(gap, (height - cameraWidth) * 0.5f , cameraWidth, cameraWidth);
		topdownCamera.pixelRect = topDownRectangle;
		topdownCamera.orthographicSize = CAMERA_SIZE;
		
		sideViewRectangle = new Rect(cameraWidth + gap * 2, (height - cameraWidth) * 0.5f, cameraWidth, cameraWidth);
		sideviewCamera.pixelRect = sideViewRectangle;
		sideviewCamera.orthographicSize = CAMERA_SIZE;
		
		scale = height / 480f;
		
		playerGUI.SetScreenProperties(gap, cameraWidth, scale);
		
		// Outside the editor the state stays LOADING_SCREEN until LoadingScreenFinished or
		// InitMainMenu is called.
		if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor) {
			InitMainMenu();
		}
		
		// Label size grows with screen size: 960 + 540 gives (int)22.5 = 22, and the level number
		// gets (int)17.6 = 17.
		int fontSize = (int)(0.015f * (Screen.height + Screen.width));
		optionsTextDifficulty.fontSize = fontSize;
		optionsTextMusic.fontSize = fontSize;
		optionsTextSFX.fontSize = fontSize;
		optionsTextLevel.fontSize = (int)(fontSize * 0.8f);
		level = Settings.GetMaxLevel();
	}
	
	void Update() {
		if (Input.GetKeyDown("g")) {
			string folderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
			folderPath = folderPath + "/";

			Application.CaptureScreenshot(folderPath + Time.time + ".png");
		}

		
		switch(state) {
			case State.TITLE_SCREEN:
				if (Input.GetButtonDown("Start") || Input.GetButtonDown("Switch") || Input.GetButtonDown("Fire")) {
					sound.PlaySelect();
					ShowLevelSelect(false);
				}
				break;
			case State.TO_LEVEL_SELECT:
				// As animationFloat falls from 1 to 0 the title, background and level ring slide
				// down by 3, 2 and 2 units; the end points, -1.5 and about 0.069, match what
				// ReachLevelSelect sets, so stopping at 0.01 leaves no visible jump.
				paneuropaTransform.localPosition = new Vector3(0, 0.35f-((1-animationFloat) *3), 1);
				paneuropaBackgroundTransform.localPosition = new Vector3(0, 0.5f-((1-animationFloat) *2), 1);
				levelContainerTransform.localPosition = new Vector3(0, 2.0690308f-((1-animationFloat) *2), 8f);
				
				// The step shrinks with the square root of the value, easing out: from 1 the first
				// step at 60 fps is about 0.037.
				animationFloat -= Mathf.Sqrt(animationFloat * 5) * Time.deltaTime;
				if (animationFloat <= 0.01f) {
					ReachLevelSelect();
				}
				break;
			case State.EYES:
				animationFloat += Mathf.Sqrt(animationFloat * 3) * Time.deltaTime;
				paneuropaBackgroundTransform.localPosition = new Vector3(0, 2.0f-animationFloat-1, 1);

				float pupilPos = Mathf.Clamp01(0.4f - animationFloat * 0.2f);
				eyesTransform.renderer.material.SetTextureOffset("_Pupil", new Vector2(0, pupilPos));
				if (animationFloat >= 3) {
					InitGame();					
				}					
				break;
			case State.LEVEL_SELECT:
				// Horizontal is checked before vertical, so a diagonal push counts as horizontal.
				if (Input.GetAxis("Horizontal") < -0.01f) {
					if (!buttonDown) {
						if (optionsCursor == 0) {
							// Cycles through all boxes, locked ones included, wrapping from 0 to
							// the last box.
							level = level == 0 ? levelBox.Length - 1 : level - 1;
							UpdateLevelSelectWorld(true);
						}
						else {
							// In the options row left goes -3 to -2 to -1 and wraps -1 back to -3;
							// right below goes the other way.
							optionsCursor = optionsCursor == -1 ? -3 : optionsCursor+1;
						}
						sound.PlaySmallSelect();
						buttonDown = true;
					
						CheatCode(3);
						
					}
				}
				else if (Input.GetAxis("Horizontal") > 0.01f) { 
					if (!buttonDown) {
						if (optionsCursor == 0) {
							level = level == levelBox.Length - 1 ? 0 : level + 1;
							UpdateLevelSelectWorld(true);
						}
						else {
							optionsCursor = optionsCursor == -3 ? -1 : optionsCursor-1;
						}
						buttonDown = true;
						sound.PlaySmallSelect();
						
						CheatCode(1);
					}
				}
				else if (Input.GetAxis("Vertical") < -0.01f || Input.GetAxis("Vertical") > 0.01f) {
					if (!buttonDown) {
						if (optionsCursor == 0) {
							optionsCursor = -1;
							UpdateLevelSelectWorld(false);
						}
						else {
							optionsCursor = 0;
							// Coming back to the level row pulls a locked selection down to the
							// highest unlocked level.
							level = Mathf.Min(level, maxLevel);
							UpdateLevelSelectWorld(true);
						}
						buttonDown = true;
						sound.PlaySmallSelect();
						
						if (Input.GetAxis("Vertical") < -0.01f) {
							CheatCode(2);
						} else {
							CheatCode(0);
						}
					}
				}
				else {
					buttonDown = false;
				}
				
				UpdateOptions();
				
				if (Input.GetButtonDown("Start") || Input.GetButtonDown("Switch") || Input.GetButtonDown("Fire")) {
					if (optionsCursor == 0) {
						// A locked level cannot be started; the selection jumps back to the
						// highest unlocked one instead.
						if (level <= maxLevel) {
							levelContainerTransform.gameObject.SetActive(false);
							optionsContainer.SetActive(false);
							
							InitGame(); 
						}
						else {
							level = maxLevel;
							UpdateLevelSelectWorld(true);
						}
					}
					else if (optionsCursor == -1) {
						Settings.ToggleMusicOn();
						sound.UpdateSettings();
						optionsTextMusic.text = Settings.GetMusicOn() == 1 ? "MUSIC ON" : "MUSIC OFF";
					}
					else if (optionsCursor == -2) {
						Settings.ToggleSFXOn();
						sound.UpdateSettings();
						optionsTextSFX.text = Settings.GetSFXOn() == 1 ? "SFX ON" : "SFX OFF";
					}
					
					else if (optionsCursor == -3) {
						Settings.ToggleDifficulty();
						if (Settings.GetDifficulty() == 0) {
							optionsTextDifficulty.text = "DIFFICULTY: EASY";
						} else if (Settings.GetDifficulty() == 1) {
							optionsTextDifficulty.text = "DIFFICULTY: NORMAL";
						} else {
							optionsTextDifficulty.text = "DIFFICULTY: HARD";
						}
					}
					else if (optionsCursor == -4) {
						sound.UpdateSettings();						                      	
					}
					
					sound.PlaySelect();
				}
				break;
			case State.STARTING_GAME:
				// At animationFloat 1 both views are a full screen width away, top-down to the
				// left and side view to the right; they slide in as it falls to 0.
				topdownCamera.pixelRect = new Rect(topDownRectangle.x - animationFloat * Screen.width, topDownRectangle.y,topDownRectangle.height,topDownRectangle.width);
				sideviewCamera.pixelRect = new Rect(sideViewRectangle.x + (animationFloat *Screen.width), sideViewRectangle.y, sideViewRectangle.height, sideViewRectangle.width);
				
				paneuropaTransform.localPosition = new Vector3(0, 0.35f + ((1-animationFloat)), 1);

				animationFloat -= Mathf.Sqrt(animationFloat * 5) * Time.deltaTime;
				if (animationFloat <= 0.01f) {
					topdownCamera.pixelRect = topDownRectangle;
					sideviewCamera.pixelRect = sideViewRectangle;
					paneuropaTransform.renderer.enabled = false;
					state = State.PLAYING;
				}
				break;
			case State.GAME_OVER: {
				// Reverse of the start slide: the value rises by 2 per second, so the views leave
				// over half a second and the clamp keeps them off screen until it reaches 2.
				topdownCamera.pixelRect = new Rect(topDownRectangle.x - Mathf.Clamp01(animationFloat) * Screen.width, topDownRectangle.y,topDownRectangle.height,topDownRectangle.width);
				sideviewCamera.pixelRect = new Rect(sideViewRectangle.x + (Mathf.Clamp01(animationFloat) *Screen.width), sideViewRectangle.y, sideViewRectangle.height, sideViewRectangle.width);

				animationFloat += Time.deltaTime * 2;
				float pup = 0.2f - animationFloat * 0.1f;
				eyesTransform.renderer.material.SetTextureOffset("_Pupil", new Vector2(0, pup));
				// A chance of dt * 7 per frame gives about seven colour changes a second at any
				// frame rate; scaling by animationFloat * 0.5 brightens the colour from black to
				// full at 2.
				if (UnityEngine.Random.value < Time.deltaTime * 7) {
					Color newEyeColor = eyeColorPalette[UnityEngine.Random.Range(0, eyeColorPalette.Length)]; 
					eyesTransform.renderer.material.SetColor("_Color", newEyeColor*animationFloat*0.5f);
				}

				if (animationFloat >= 2) {
					playerGUI.ShowGameOver(true);
					state = Game.State.REPLAY;
				}
				
				break;
			}
			case State.REPLAY: {
				Debug.Log(Input.gyro.gravity);
				float randomX = UnityEngine.Random.Range(-0.1f, 0.1f);
				float randomY = UnityEngine.Random.Range(-0.1f, 0.1f);
				// Exponential smoothing: each frame keeps 1 - dt of the old offset and adds dt of
				// a random point within 0.1, so the pupil drifts instead of jumping.
				eyeOffset = (1-Time.deltaTime * 1) * eyeOffset + Time.deltaTime * 1 * new Vector2(randomX, randomY);
				eyesTransform.renderer.material.SetTextureOffset("_Pupil", eyeOffset);
				if (UnityEngine.Random.value < Time.deltaTime * 7) {
					Color newEyeColor = eyeColorPalette[UnityEngine.Random.Range(0, eyeColorPalette.Length)]; 
					eyesTransform.renderer.material.SetColor("_Color", newEyeColor);
				}
				
				if (Input.GetButtonDown("Start") || Input.GetButtonDown("Switch") || Input.GetButtonDown("Fire")) {
					sound.PlaySelect();
					sound.StopEyes();
					ShowLevelSelect(true);
				}
				break;
			}
			case State.PLAYING: {
				
				if (topCameraShake != 0) {
					// Offset is up to 10 pixels per unit of shake on each axis; at 60 fps the
					// shake shrinks by about 0.83 per frame, so a shake of 1 drops below 0.1 after
					// 13 frames and the view snaps back.
					float xup = UnityEngine.Random.Range(-topCameraShake, topCameraShake)*10;
					float yup = UnityEngine.Random.Range(-topCameraShake, topCameraShake)*10;
					
					topdownCamera.pixelRect = new Rect(topDownRectangle.x + xup, topDownRectangle.y + yup,topDownRectangle.width,topDownRectangle.height);
		
					topCameraShake *= 1 - (Time.deltaTime * 10);
			
					if (topCameraShake < 0.1f) {
						topdownCamera.pixelRect = topDownRectangle;
						topCameraShake = 0;
					}
				}
				if (sideCameraShake != 0) {
					float xup = UnityEngine.Random.Range(-sideCameraShake, sideCameraShake)*10;
					float yup = UnityEngine.Random.Range(-sideCameraShake, sideCameraShake)*10;
					
					sideviewCamera.pixelRect = new Rect(sideViewRectangle.x + xup, sideViewRectangle.y + yup,sideViewRectangle.width,sideViewRectangle.height);
					sideCameraShake *= 1 - (Time.deltaTime * 10);
					
					if (sideCameraShake < 0.1f) {
						sideviewCamera.pixelRect = sideViewRectangle;
						sideCameraShake = 0;
					}
				}
			break;
			}
			case State.GAME_COMPLETED: {
				// Same slide-out as GAME_OVER; after one second both cameras are switched off and
				// the title, already restored by BackToMainTitle, is shown.
				topdownCamera.pixelRect = new Rect(topDownRectangle.x - Mathf.Clamp01(animationFloat) * Screen.width, topDownRectangle.y,topDownRectangle.height,topDownRectangle.width);
				sideviewCamera.pixelRect = new Rect(sideViewRectangle.x + (Mathf.Clamp01(animationFloat) *Screen.width), sideViewRectangle.y, sideViewRectangle.height, sideViewRectangle.width);

				animationFloat += Time.deltaTime * 2;
				
				if (animationFloat >= 2) {
					topdownCamera.enabled = false;
					sideviewCamera.enabled = false;
					state = Game.State.TITLE_SCREEN;
				}
				
				break;
			}
		}
	}
	
	/// <summary>
	/// Moves to the next level while still PLAYING: level goes to obstacles and player, worlds
	/// reload, the level is unlocked in Settings and speed is recomputed, e.g. level 3 on
	/// difficulty 1 gives 4.5 + 1.5 + 1 = 7.
	/// </summary>
	public void LevelUp() {
		level++;
		obstacleManager.level = level;
		player.level = level;
		
		if (level < 11) {
			// Top world is always even and side world odd, and they advance on alternate levels:
			// level 0 gives 0 and 1, level 1 gives 0 and 3, level 2 gives 2 and 3, level 3 gives 2
			// and 5.
			topWorldType = (int)(Mathf.Floor(level / 2f)) * 2;
			sideWorldType = (int)(Mathf.Floor((level+1) / 2f)) * 2 + 1;
			worldManager.LoadTopWorld(topWorldType);
			worldManager.LoadSideWorld(sideWorldType);
		} else {
			worldManager.InitEndBoss();
		}
		Settings.UnlockLevel(level);		
		player.Regenerate();
		playerGUI.InitGame(level);
		speed = 4.5f + level * 0.5f + Settings.GetDifficulty();
		// Level 11 brings in the end boss at once, as InitGame does, after the bar is widened.
		if (level >= 11) {
			obstacleManager.ActivateBoss();
		}
	}
	
	/// <summary>
	/// Turns the level ring by an equal share of 360 degrees per level and recolours every box;
	/// locked beats active, and markActive false highlights none.
	/// </summary>
	private void UpdateLevelSelectWorld(bool markActive) {
		// With 12 boxes and level 3 the angle is 12 + 3 * 360 / 12 = 102 degrees.
		levelContainerTransform.localEulerAngles = new Vector3(0, levelBox.Length + (level*360) / (float)levelBox.Length, 0);
		for (int i=0; i<levelBox.Length; i++) {
			if (i > maxLevel) {
				levelBox[i].renderer.material = levelLockedMaterial;
			}
			else if (i == level && markActive) {
				levelBox[i].renderer.material = levelActiveMaterial;
			}
			else {
				levelBox[i].renderer.material = levelInactiveMaterial;
			}
		}
		optionsTextLevel.text = "" + (level + 1);
	}
	
	private void UpdateOptions() {
		optionsTextMusic.color = Color.white;
		optionsTextSFX.color = Color.white;
		optionsTextDifficulty.color = Color.white;
		
		Color optionColor = new Color(UnityEngine.Random.value, 1, UnityEngine.Random.value) * (Mathf.Sin(Time.time*30)*0.2f+0.8f);
		
		if (optionsCursor == -1) {
			optionsTextMusic.color = optionColor;
		}
		else if (optionsCursor == -2) {
			optionsTextSFX.color = optionColor;
		}
		else if (optionsCursor == -3) {
			optionsTextDifficulty.color = optionColor;
		}
	}
	
	public void InitMainMenu() {
		state = State.TITLE_SCREEN;
		topdownCamera.enabled = false;
		sideviewCamera.enabled = false;
		paneuropaTransform.renderer.enabled = true;
		paneuropaTransform.localPosition = new Vector3(0, 0.35f, 1);
		
		speed = 0;
	}
	
	/// <summary>
	/// Darkens the world at once and enters game over one second later; Invoke finds GameOverNow by
	/// its name, so the two must stay in step.
	/// </summary>
	public void GameOver() {
		worldManager.SetDarkBackground(true);

	 	Invoke("GameOverNow", 1f);
	}
	
	/// <summary>
	/// Opens level select with a slide from the title (now false) or at once from the replay screen
	/// (now true), resetting the cursor to the level row and refreshing the three option labels
	/// from Settings.
	/// </summary>
	public void ShowLevelSelect(bool now) {
		animationFloat = 1;
		maxLevel = Settings.GetMaxLevel();
		levelContainerTransform.gameObject.SetActive(true);
		UpdateLevelSelectWorld(true);
		
		optionsCursor = 0;

		paneuropaBackgroundTransform.renderer.enabled = true;
		
		playerGUI.ShowGameOver(false);
		eyesTransform.renderer.enabled = false;
	    titleScreenObject.SetActive(false);
		
		if (now) {
			ReachLevelSelect();
		}
		else {
			state = State.TO_LEVEL_SELECT;
		}
		optionsTextSFX.text = Settings.GetSFXOn() == 1 ? "SFX ON" : "SFX OFF";
		optionsTextMusic.text = Settings.GetMusicOn() == 1 ? "MUSIC ON" : "MUSIC OFF";
		if (Settings.GetDifficulty() == 0) {
			optionsTextDifficulty.text = "DIFFICULTY: EASY";
		} else if (Settings.GetDifficulty() == 1) {
			optionsTextDifficulty.text = "DIFFICULTY: NORMAL";
		} else {
			optionsTextDifficulty.text = "DIFFICULTY: HARD";
		}
	}
	
	private void ReachLevelSelect() {
		paneuropaBackgroundTransform.localPosition = new Vector3(0, -1.5f, 1);
		levelContainerTransform.localPosition = new Vector3(levelContainerTransform.localPosition.x, 0.06903076f, levelContainerTransform.localPosition.z);
		state = State.LEVEL_SELECT;
		optionsContainer.SetActive(true);
	}
	
	/// <summary>
	/// Stops obstacles and music, clears any shake and restores both camera rectangles so the
	/// slide-out starts from rest, then starts the eyes with animationFloat at 0.
	/// </summary>
	private void GameOverNow() {
		state = State.GAME_OVER;
		
		obstacleManager.GameOver();
		eyesTransform.renderer.enabled = true;
		sound.PauseMusic();
		sound.StopAlert();

		topdownCamera.pixelRect = topDownRectangle;
		sideviewCamera.pixelRect = sideViewRectangle;
		sideCameraShake = 0;
		topCameraShake = 0;
		cameraMan.SetScroll(false);
		
		sound.PlayEyes();
		
		animationFloat = 0;
	}
	
	public void ShakeCamera(bool top) {
		if (top) {
			topCameraShake = 1;
		}
		else {
			sideCameraShake = 1;
		}
	}
	
	private void ShowEyes() {
		eyesTransform.renderer.enabled = true;
		levelContainerTransform.gameObject.SetActive(false);

		animationFloat = 1;
		sound.PlayEyes();
		state= State.EYES;
	}
	
	/// <summary>
	/// Ends play much as GameOverNow does but without the eyes, putting the title and background
	/// back at their rest positions for GAME_COMPLETED.
	/// </summary>
	public void BackToMainTitle() {
		state = State.GAME_COMPLETED;
		
		obstacleManager.GameOver();
		sound.PauseMusic();
		sound.StopAlert();
		
		topdownCamera.pixelRect = topDownRectangle;
		sideviewCamera.pixelRect = sideViewRectangle;
		sideCameraShake = 0;
		topCameraShake = 0;
		cameraMan.SetScroll(false);
		
		paneuropaTransform.renderer.enabled = true;
		paneuropaBackgroundTransform.renderer.enabled = true;
		paneuropaBackgroundTransform.localPosition = new Vector3(0, 0.5f, 1);
		paneuropaTransform.localPosition = new Vector3(0, 0.35f, 1);
		
		animationFloat = 0;
	}
	
	public void LoadingScreenFinished() {
		InitMainMenu();	
	}
	
	/// <summary>
	/// Each input is compared with the next expected entry; a mismatch resets progress to zero
	/// without counting that input, and matching all twelve unlocks level 11 and returns to the
	/// level row.
	/// </summary>
	private void CheatCode(int c) {
		if (c == cheatCode[cheatCodeIndex]) {
			cheatCodeIndex++;
			if (cheatCodeIndex == cheatCode.Length) {
				sound.PlayCheatCode();
				
				Settings.UnlockLevel(11);
				maxLevel = 11;
				optionsCursor = 0;
				UpdateLevelSelectWorld(true);
				cheatCodeIndex = 0;				
			}
		} else {
			cheatCodeIndex = 0;
		}
	}
	
	/// <summary>
	/// Places both cameras a screen width off to the sides for STARTING_GAME to slide in, sets
	/// speed (level 0 on difficulty 0 gives 5), passes level and tutorial to player and obstacles,
	/// hides title and eyes, and loads both worlds or, from level 11, the end boss.
	/// </summary>
	public void InitGame() {
		state = State.STARTING_GAME;
		animationFloat = 1;
		topdownCamera.pixelRect = new Rect(topDownRectangle.x - animationFloat * Screen.width, topDownRectangle.y,topDownRectangle.height,topDownRectangle.width);
		sideviewCamera.pixelRect = new Rect(sideViewRectangle.x + (animationFloat *Screen.width), sideViewRectangle.y, sideViewRectangle.height, sideViewRectangle.width);
				
		topdownCamera.enabled = true;
		sideviewCamera.enabled = true;
		int tutorial = -1;
		
		// Tutorials run only for level 0 with nothing past it unlocked: the first start in this
		// component's life gets tutorial 0, later ones tutorial 4.
		if (level == 0 && Settings.GetMaxLevel() == 0) {
			if (!firstTutorialShown) {
				tutorial = 0;
				playerGUI.ShowTutorial(0);
				firstTutorialShown	= true;
			} else {
				tutorial = 4;
				playerGUI.ShowTutorial(2);
			}
		}
		
		playerGUI.InitGame(level);
		speed = 5f + level * 0.5f + Settings.GetDifficulty();
		
		player.InitGame(level, tutorial);
		
		paneuropaTransform.renderer.enabled = false;
		paneuropaBackgroundTransform.renderer.enabled = false;
		cameraMan.SetScroll(true);
		
		obstacleManager.InitGame(level, tutorial == 0);
		camerasTransform.position = new Vector3(0,10,0);
			
		startScreenParticleTransform.particleSystem.gameObject.SetActive(false);
		
		topWorldType = (int)(Mathf.Floor(level / 2f)) * 2;
		sideWorldType = (int)(Mathf.Floor((level+1) / 2f)) * 2 + 1;
		
		playerGUI.Reset();
		
		sound.StopEyes();
		eyesTransform.renderer.enabled = false;
		if (level < 11) {
			worldManager.InitGame(topWorldType, sideWorldType);
			
			sound.SetTrack();
			sound.PlayMusic();
			sound.StopAlert();
		} else {
			worldManager.InitEndBoss();
			obstacleManager.ActivateBoss();
		}
	}
}
