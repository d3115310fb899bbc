/*
 * Sets the look of the top and side views for a pair of world types. It points materials at rows
 * of their sprite sheets and picks background textures, palette positions, scroll speeds and
 * particle colours. Update scrolls both backgrounds with the camera, steps a three-frame cycle for
 * enemies and for players in cycling worlds, redraws particle speeds and eases brightness toward a
 * target. StartBlinkPlayer and StopBlinkPlayer make one view's player show a blink frame on cycle
 * 0. InitGame, InitEndBoss and LoadCompletedWorld prepare a level, the end boss and the finished
 * game.
 */
using UnityEngine;

public class WorldManager : MonoBehaviour {
	// For each world type
	public Color[] particleColors;
	public Vector2[] particleSpeed;
	public Material backgroundTop;
	public Material backgroundSide;
	public Material playerTop;
	public Material playerSide;
	
	public Material tilesTop;
	public Material tilesSide;
	public Material enemyTop;
	public Material enemySide;
	public Material goodieTop;
	public Material goodieSide;
	public Texture2D backgroundTop1Tex;
	public Texture2D backgroundTop2Tex;
	public Texture2D backgroundSide1Tex;
	public Texture2D backgroundSide2Tex;
	public Texture2D backgroundEndBossTex;
	private bool topPlayerCycling = false;
	private bool sidePlayerCycling = true;
	private bool topPlayerBlink = false;
	private bool sidePlayerBlink = false;
	/// <summary>
	/// One sprite cell in UV: the world type selects the row at -type/16 and the animation step
	/// selects the column at step/16.
	/// </summary>
	private float tileTextureStep = 1f/16;
	/// <summary>
	/// Background cell size in UV; Update scrolls one cell per 16 units of camera x and picks a
	/// band from the row offset divided by 2.
	/// </summary>
	private float backgroundTextureStep = 5/16f;
	private float topBackgroundSpeed;
	private float sideBackgroundSpeed;
	private float backgroundXScroll;
	
	public Transform cameraTransform;
	
	private int topWorldType;
	private int sideWorldType;
	// Each texture has 6 world types stacked vertically
	private int topWorldYTextureOffset;
	private int sideWorldYTextureOffset;
	
	private float backgroundBrightness = 1;
	private float targetBackgroundBrightness = 1;
	public ParticleSystem topParticleSystem;
	public ParticleSystem sideParticleSystem;
				
	private float nextCycleTime;
	private int cycle = 0;
	
	/// <summary>
	/// One scroll speed per world type 0 to 15; a larger type throws in LoadTopWorld and
	/// LoadSideWorld.
	/// </summary>
	private static float[] backgroundSpeeds = new float[] {
		0.1f, 0.5f, 1, 0.5f, 0.95f, 0.4f, 0.5f, 0.7f, 1, 0.5f, 1, 0.5f, 1, 0.4f, 0.5f, 0.7f
	};
	
	/// <summary>
	/// For a cycling world, only animate calls with animation false, such as Update's, change the
	/// player frame.
	/// </summary>
	private static bool[] isCycling = new bool[] {
		false, true, false, false, true, true, false, true, false, true, true, false, false, true, false, true
	};

	// Use this for initialization
	void Start () {
	}
	
	public void InitGame(int topType, int sideType) {
		// Backgrounds start dark and Update eases them up to 1.
		backgroundBrightness = 0.1f;
		targetBackgroundBrightness = 1;
		
		LoadTopWorld(topType);
		LoadSideWorld(sideType);
	}
	
	public void InitEndBoss() {
		Debug.Log("Load end boss.");
		// Both views use type 12 for particle colours and player rows; the tile, enemy and goodie
		// materials keep their previous offsets.
		topWorldType = 12;
		sideWorldType = 12;
		topWorldYTextureOffset = 0;
		backgroundTop.SetTexture("_MainTex", backgroundEndBossTex);
		sideWorldYTextureOffset = 2;
		backgroundSide.SetTexture("_MainTex", backgroundEndBossTex);
		topBackgroundSpeed = 0.9f;
		sideBackgroundSpeed = 0.9f;
		
		topPlayerCycling = false;
		sidePlayerCycling = false;
		topParticleSystem.startColor = particleColors[topWorldType];
		sideParticleSystem.startColor = particleColors[sideWorldType];
		playerTop.SetTextureOffset("_MainTex", new Vector2(0, -tileTextureStep * topWorldType));
		playerSide.SetTextureOffset("_MainTex", new Vector2(0, -tileTextureStep * sideWorldType));
		
		backgroundBrightness = 0.1f;
		targetBackgroundBrightness = 1;
		backgroundTop.SetFloat("_Brightness", backgroundBrightness);
		backgroundSide.SetFloat("_Brightness", backgroundBrightness);
		// These follow LoadTopWorld's -(type/16 + 1/32) rule for types 12 and 13.
		backgroundTop.SetFloat("_PalettePosition", -0.78125f);
		backgroundSide.SetFloat("_PalettePosition", -0.84375f);
	}
	
	public void LoadCompletedWorld() {
		// Offset 4 gives band 2 of the end-boss texture, below bands 0 and 1 used by InitEndBoss;
		// world types, sprites and particles stay as last loaded.
		topWorldYTextureOffset = 4;
		backgroundTop.SetTexture("_MainTex", backgroundEndBossTex);
		sideWorldYTextureOffset = 4;
		backgroundSide.SetTexture("_MainTex", backgroundEndBossTex);
		topBackgroundSpeed = 0.9f;
		sideBackgroundSpeed = 0.9f;
		
		// The -(type/16 + 1/32) rule for types 14 and 15.
		backgroundTop.SetFloat("_PalettePosition", -0.90625f);
		backgroundSide.SetFloat("_PalettePosition", -0.96875f);
	}
	
	public void LoadTopWorld(int type) {
		topWorldType = type;
		// Types 0 to 5 use the first texture and 6 to 11 the second, with the row restarting at 0.
		// For example, type 8 is row 2 of backgroundTop2Tex, which Update shows as band 1.
		if (topWorldType < 6) {
			topWorldYTextureOffset = topWorldType;
			backgroundTop.SetTexture("_MainTex", backgroundTop1Tex);
		} else {
			topWorldYTextureOffset = topWorldType - 6;
			backgroundTop.SetTexture("_MainTex", backgroundTop2Tex);
		}
		topPlayerCycling = isCycling[topWorldType];
		topBackgroundSpeed = backgroundSpeeds[topWorldType];
		topParticleSystem.startColor = particleColors[topWorldType];
		playerTop.SetTextureOffset("_MainTex", new Vector2(0, -tileTextureStep * topWorldType));
		tilesTop.SetTextureOffset("_MainTex", new Vector2(0, -tileTextureStep * topWorldType));
		enemyTop.SetTextureOffset("_MainTex", new Vector2(0, -tileTextureStep * topWorldType));
		goodieTop.SetTextureOffset("_MainTex", new Vector2(0, -tileTextureStep * topWorldType));
		
		// E.g. type 3 gives -(0.1875 + 0.03125) = -0.21875.
		backgroundTop.SetFloat("_PalettePosition", -(type / 16f + 0.03125f));
	}
	
	public void LoadSideWorld(int type) {
		sideWorldType = type;
		if (sideWorldType < 6) {
			sideWorldYTextureOffset = sideWorldType;
			backgroundSide.SetTexture("_MainTex", backgroundSide1Tex);
		} else {
			sideWorldYTextureOffset = sideWorldType - 6;
			backgroundSide.SetTexture("_MainTex", backgroundSide2Tex);
		}
		sidePlayerCycling = isCycling[sideWorldType];
		sideBackgroundSpeed = backgroundSpeeds[sideWorldType];
		// Reads topWorldType, so LoadTopWorld must run first, as it does in InitGame.
		topBackgroundSpeed = backgroundSpeeds[topWorldType];
		topParticleSystem.startColor = particleColors[topWorldType];
		sideParticleSystem.startColor = particleColors[sideWorldType];
		playerSide.SetTextureOffset("_MainTex", new Vector2(0, -tileTextureStep * sideWorldType));
		tilesSide.SetTextureOffset("_MainTex", new Vector2(0, -tileTextureStep * sideWorldType));
		enemySide.SetTextureOffset("_MainTex", new Vector2(0, -tileTextureStep * sideWorldType));
		goodieSide.SetTextureOffset("_MainTex", new Vector2(0, -tileTextureStep * sideWorldType));
		
		backgroundSide.SetFloat("_PalettePosition", -(sideWorldType / 16f + 0.03125f));
	}
	
	public void LoadFinalWorld() {
		
	}
	
	public float GetTopPlayerTextureOffset() {
		// Uses the row inside the current background texture, not the full type, e.g. type 8
		// returns -2/16.
		return -tileTextureStep * topWorldYTextureOffset;
	}
	
	public float GetSidePlayerTextureOffset() {
		return -tileTextureStep * sideWorldYTextureOffset;
	}
	
	// To be called from player
	public void AnimateTopPlayer(bool animation, int step) {
		// cycle synchronized with enemy
		if (topPlayerBlink && cycle == 0) {
			// The blink frame sits in column 0, one cell above the origin, for both views.
			playerTop.SetTextureOffset("_MainTex", new Vector2(0, tileTextureStep));
		} else {
			// For a cycling player, calls with animation true leave the frame to Update's cycle.
			if ((!topPlayerCycling || !animation)) {
				playerTop.SetTextureOffset("_MainTex", new Vector2(step * tileTextureStep, -tileTextureStep * topWorldType));
			}
		}
	}
	
	public void AnimateSidePlayer(bool animation, int step) {
		// Played also while game is running
		if (sidePlayerBlink && cycle == 0) {
			playerSide.SetTextureOffset("_MainTex", new Vector2(0, tileTextureStep));
		} else {
			if ((!sidePlayerCycling || !animation)) {
				playerSide.SetTextureOffset("_MainTex", new Vector2(step * tileTextureStep, -tileTextureStep * sideWorldType));
			}
		}
	}
	
	public void Update() {
		// Camera x 32 at speed 0.5 gives 32/16·0.3125·0.5 = 0.3125.
		backgroundXScroll = (cameraTransform.position.x / 16) * backgroundTextureStep;
		backgroundTop.SetTextureOffset("_MainTex", new Vector2(backgroundXScroll * topBackgroundSpeed, -backgroundTextureStep * (topWorldYTextureOffset / 2)));
		backgroundSide.SetTextureOffset("_MainTex", new Vector2(backgroundXScroll * sideBackgroundSpeed, -backgroundTextureStep * (sideWorldYTextureOffset / 2)));
		
		// Tiles and ghosts
		nextCycleTime -= Time.deltaTime * 10;
		// The timer falls by 10 per second and resets to 1, so a frame changes about every 0.1 s
		// and the 0,1,2 cycle repeats about three times a second.
		if (nextCycleTime <= 0) {
			// Need to blink
			if (topPlayerCycling) {
				// Uses cycle before it advances below, so players and enemies show the same step.
				AnimateTopPlayer(false, cycle);
			}
			if (sidePlayerCycling) {
				AnimateSidePlayer(false, cycle);
			}
			enemySide.SetTextureOffset("_MainTex", new Vector2(cycle * tileTextureStep, -tileTextureStep * sideWorldType));
			enemyTop.SetTextureOffset("_MainTex", new Vector2(cycle * tileTextureStep, -tileTextureStep * topWorldType));
			cycle = (cycle >= 2) ? 0 : (cycle+1);
			nextCycleTime = 1f;
		}
		
		// Particle sysems
		topParticleSystem.startSpeed = Random.Range(particleSpeed[topWorldType].x, particleSpeed[topWorldType].y);
		sideParticleSystem.startSpeed = Random.Range(particleSpeed[sideWorldType].x, particleSpeed[sideWorldType].y);
		
		backgroundTop.SetFloat("_Brightness", backgroundBrightness);
		backgroundSide.SetFloat("_Brightness", backgroundBrightness);
		// Closes a deltaTime/2 share of the gap each frame; e.g. from 0.1 at 60 fps it becomes 0.1
		// + 0.9/120 = 0.1075.
		backgroundBrightness = (1 - Time.deltaTime * 0.5f) * backgroundBrightness + (Time.deltaTime * 0.5f) * targetBackgroundBrightness;
	}
	
	public void StartBlinkPlayer(bool left) {
		// Only one view blinks at a time: left means the top player, otherwise the side player.
		if (left) {
			topPlayerBlink = true;
			sidePlayerBlink = false;
		} else {
			sidePlayerBlink = true;
			topPlayerBlink = false;
		}
	}
	
	public void SetDarkBackground(bool b) {
		if (b) {
			// Only moves the target; at Update's rate the gap to 0.2 or 1 halves about every 1.4
			// seconds.
			targetBackgroundBrightness = 0.2f;
		} else {
			targetBackgroundBrightness = 1;
		}
	}
	
	public int GetTopWorldType() {
		return topWorldType;
	}
	
	public int GetSideWorldType() {
		return sideWorldType;
	}
	
	public void StopBlinkPlayer() {
		// Non-cycling players return to column 1 of their world row; cycling ones get their next
		// frame from Update.
		if (!topPlayerCycling) {
			playerTop.SetTextureOffset("_MainTex", new Vector2(1 * tileTextureStep, -tileTextureStep * topWorldType));
		}
		if (!sidePlayerCycling) {
			playerSide.SetTextureOffset("_MainTex", new Vector2(1 * tileTextureStep, -tileTextureStep * sideWorldType));
		}	
		
		topPlayerBlink = false;
		sidePlayerBlink = false;
	}
}
