/*
 * Streams obstacle and pickup layouts ahead of a view that scrolls along x, and shows each layout
 * in both a top view and a side view. ObstacleSetCreator loads layout prefabs once from Resources
 * and turns a random one into a 3D occupancy grid. ObstacleManager's Update requests a new grid
 * each time the top view crosses a screen boundary, then moves pooled obstacle and goodie objects
 * to match it. Each cell is projected twice: the top view collapses height, and the side view
 * collapses depth and is shifted forward by WORLDS_OFFSET. Start calls Init before any grid is
 * requested, InitGame starts spawning, and GameOver or an active boss stops it.
 */
using UnityEngine;

public static class ObstacleSetCreator {
	static int GRID;
	static float CAMERA_SIZE;
	static int OBSTACLE_NUM;
	static float gridSize;
	static float halfGridTile;
	/// <summary>
	/// Indexed as [set, child]; only the first thisTemplateLength[set] entries of a row are filled.
	/// </summary>
	static Vector3[,] template;
	static int totalTemplateTypes;
	static int[] thisTemplateLength;
	
	public static void Init(int MAX_OBSTACLES, int inGRID, float inCAMERA, int inNUM, float inSize) {
		GRID = inGRID;
		CAMERA_SIZE = inCAMERA;
		OBSTACLE_NUM = inNUM;
		gridSize = inSize;
		halfGridTile = gridSize * 0.5f;
		
		// Each loaded Transform becomes one layout, and its children mark the occupied cells.
		Object[] resObjectArray = Resources.LoadAll("Sets", typeof(Transform));
		totalTemplateTypes = resObjectArray.Length;
		Debug.Log(totalTemplateTypes + " sets found.");
		template = new Vector3[totalTemplateTypes,MAX_OBSTACLES];
		thisTemplateLength = new int[totalTemplateTypes];

		for (int i = 0; i < totalTemplateTypes; i++) {
			Debug.Log(resObjectArray[i].name + "   " + i);
			Transform p = resObjectArray[i] as Transform;
			thisTemplateLength[i] = p.childCount;
			for (int j = 0; j < thisTemplateLength[i]; j++) {
				// Shifts each child position by one unit on every axis and halves it, which puts
				// layouts authored at two-unit spacing onto integer cell steps.
				template[i,j] = (p.GetChild(j).position - Vector3.one)/2.0f;
			}
		}
	}
	
	/// <summary>
	/// Returns a 40x40x40 grid with 1 in each occupied cell, indexed as [scroll, height, depth] by
	/// PositionObstacles. Harder sets are taken from the end of the loaded list.
	/// </summary>
	public static int[,,] GetNewSetIndices(int level) {
		int[,,] array = new int[40,40,40];
		
		int reductions = 2;
		if (level > 7) reductions = 0;
		else if (level > 3) reductions = 1;
		// The upper bound is exclusive. Levels up to 3 exclude the last four sets, levels 4 to 7
		// the last two, and higher levels use all of them.
		int rIndex = Random.Range(0, totalTemplateTypes-reductions*2);
		Debug.Log("New set: " + rIndex);
		// Swaps the last two axes for half the picks, so one layout can appear in two
		// orientations.
		bool swapDimensions = Random.value > 0.5f;

		for (int i = 0; i < thisTemplateLength[rIndex]; i++) {
			// Negating and offsetting moves template coordinates into array indices. For example,
			// a template point of (-3, 0, 1) gives (2, 5, 3).
			int x = Mathf.RoundToInt(-template[rIndex,i].x - 1);
			int y = Mathf.RoundToInt( template[rIndex,i].y + 5);
			int z = Mathf.RoundToInt(-template[rIndex,i].z + 4);
            int a = swapDimensions ? y : z;
            int b = swapDimensions ? z : y;
            array[x,a,b] = 1;
		}
		return array;
	}
	
	static Vector3 RandomAtX(float x) {
		// Snaps a random value to one of GRID cells, then centers it on the view. The cell index
		// times gridSize, minus CAMERA_SIZE, plus half a tile gives a cell center.
		float h = ((int) (Random.value * GRID)) * gridSize - CAMERA_SIZE + halfGridTile;
		float v = ((int) (Random.value * GRID)) * gridSize - CAMERA_SIZE + halfGridTile;
		return new Vector3(x, h, v);
	}
}

public class ObstacleManager : MonoBehaviour {
	const int GRID = 10;
	int MAX_OBSTACLES;
	float CAMERA_SIZE;
	int MAX_GOODIES = 16;
	int currentXPosition;
	
	float gridSize;
//	                     a/b   total
	Transform[,] obstacleTransform;
	/// <summary>
	/// Row 0 holds the top view and row 1 the side view, the same split obstacleTransform uses.
	/// goodieOrigin is the rest position that Update bobs each goodie around.
	/// </summary>
	Transform[,] goodieTransform;
	Vector3[,] goodieOrigin;
	int currentTopObstacle;
	int currentSideObstacle;
	/// <summary>
	/// Occupancy per scroll column and cross-axis cell: 0 is empty, 1 is an obstacle and 2 is a
	/// goodie. PositionObstacles uses only rows 0 to 19.
	/// </summary>
	int[,] matrixTop = new int[30, GRID];
	int[,] matrixSide = new int[30, GRID];
	
	int goodieShapeTypes = 4;
	
	/// <summary>
	/// Each row lists four cell offsets for one goodie pattern. The random pick in
	/// PositionObstacles reads only the first goodieShapeTypes rows.
	/// </summary>
	Vector2[,] goodieShapes = new Vector2[,] { 
		{ new Vector2(0,0), new Vector2(1,0), new Vector2(2,0), new Vector2(3,0) },
		{ new Vector2(0,0), new Vector2(1,0), new Vector2(0,1), new Vector2(1,1) },
		{ new Vector2(0,0), new Vector2(1,1), new Vector2(2,2), new Vector2(3,3) },
		{ new Vector2(0,0), new Vector2(1,1), new Vector2(2,2), new Vector2(3,3) },
		{ new Vector2(0,0), new Vector2(0,2), new Vector2(2,2), new Vector2(2,0) }
	};

	public Player player;
	public WorldManager worldManager;
	public Material materialTop;
	public Material materialSide;
	public Material goodieTop, goodieSide;
	public GameObject obstaclePrefab;
	public GameObject goodiePrefab;
	public GameObject gameGO;
	public Sound sound;
	int currentGoodie;
	public Transform sideviewTransform;
	public Transform topviewTransform;
	public PlayerGUI playerGUI;
	public Enemy enemy;
	Game game;
	bool bossActive;
	bool tutorialActive;

	[HideInInspector] public int level;
	bool playing;
	
	void Start () {
		game = gameGO.GetComponent<Game>();
		CAMERA_SIZE = game.CAMERA_SIZE;
		MAX_OBSTACLES = game.MAX_OBSTACLES;
		Debug.Log(MAX_OBSTACLES);
		// Splits the view width of 2 * CAMERA_SIZE into GRID cells. For example, CAMERA_SIZE 8
		// gives cells of 1.6, and the objects are scaled to half that.
		gridSize = CAMERA_SIZE / GRID * 2;
		currentXPosition = 0;
		
		for (int i = 0; i < 30; i++) {
			for (int j = 0; j < GRID; j++) {
				matrixTop[i,j] = 0;
				matrixSide[i,j] = 0;
			}
		}
		
		obstacleTransform = new Transform[2, MAX_OBSTACLES];
		for (int i = 0; i < MAX_OBSTACLES; i++) {
			//top
			GameObject go = (GameObject)Instantiate(obstaclePrefab, new Vector3(100,100,100), Quaternion.Euler(new Vector3(90, 90, 0)));
			go.name = "ObstacleA" + i;
			go.renderer.material = materialTop;
			obstacleTransform[0, i] = go.transform;
			obstacleTransform[0, i].localScale = Vector3.one * 0.5f * CAMERA_SIZE * 2 / GRID;
			obstacleTransform[0, i].parent = transform;
			//side
			go = (GameObject)Instantiate(obstaclePrefab, new Vector3(100,100,100), Quaternion.identity);
			go.name = "ObstacleB" + i;
			go.renderer.material = materialSide;
			obstacleTransform[1, i] = go.transform;
			obstacleTransform[1, i].localScale = Vector3.one * 0.5f * CAMERA_SIZE * 2 / GRID;
			obstacleTransform[1, i].parent = transform;
		}
		
		goodieTransform = new Transform[2, MAX_GOODIES];
		goodieOrigin = new Vector3[2, MAX_GOODIES];
		for (int i = 0; i < MAX_GOODIES; i++) {
			//top
			GameObject go = (GameObject)Instantiate(goodiePrefab, new Vector3(100,100,100), Quaternion.Euler(new Vector3(90, 90, 0)));
			// The name encodes the view row and the pool slot, which TakeGoodie parses back. Slot
			// 12 of the side view becomes "112".
			go.name = "0" + i;
			go.renderer.material = goodieTop;
			goodieTransform[0, i] = go.transform;
			goodieTransform[0, i].localScale = Vector3.one * 0.5f * CAMERA_SIZE * 2 / GRID;
			goodieTransform[0, i].parent = transform;
			goodieOrigin[0, i] = new Vector3(-200, 50, 0);
			//side
			go = (GameObject)Instantiate(goodiePrefab, new Vector3(100,100,100), Quaternion.identity);
			go.name = "1" + i;
			go.renderer.material = goodieSide;
			goodieTransform[1, i] = go.transform;
			goodieTransform[1, i].localScale = Vector3.one * 0.5f * CAMERA_SIZE * 2 / GRID;
			goodieTransform[1, i].parent = transform;
			goodieOrigin[1, i] = new Vector3(-200, 50, 0);
		}
		
		ObstacleSetCreator.Init(MAX_OBSTACLES, GRID, CAMERA_SIZE, MAX_OBSTACLES, gridSize);
	}
	
	void Update () {
		
		// The threshold is the left edge of the next screen, so each new layout is placed one
		// screen ahead of the top view.
		if (topviewTransform.position.x > currentXPosition * CAMERA_SIZE * 2 && !bossActive && playing) {
			currentXPosition++;
			if (!bossActive && !tutorialActive) PositionObstacles();
		}
		
		for (int i = 0; i < MAX_GOODIES; i++) {
			// The phase offset of i / 2 staggers the bobbing. The amplitude is 0.1, along x in the
			// top view and along y in the side view.
			float a = Mathf.Sin(Time.time * 15 + i / 2.0f) * 0.1f;
			goodieTransform[0, i].position = goodieOrigin[0, i] + new Vector3(1,0,0) * a;
			goodieTransform[1, i].position = goodieOrigin[1, i] + new Vector3(0,1,0) * a;
		}
	}
	
	public void InitGame (int level, bool tutorialActive) {
		currentXPosition = 0;
		currentTopObstacle = 0;
		currentSideObstacle = 0;
		currentGoodie = 0;
		playing = true;
		this.level = level;
		this.tutorialActive = tutorialActive;
	}

	
	void PositionObstacles () {
		Debug.Log("Positioning!");
		int[,,] array = ObstacleSetCreator.GetNewSetIndices(level);
		// Alternates between matrix rows 0 to 9 and 10 to 19. Only the half being refilled is
		// cleared, so the previous layout's occupancy stays intact.
		int gx = currentXPosition % 2 * 10;
		for (int x = 0; x < 10; x++) {
			for (int y = 0; y < GRID; y++) {
				matrixTop[x + gx, y] = 0;
				matrixSide[x + gx, y] = 0;
			}
		}



		for (int zi = 0; zi < 10; zi++) {
			for (int yi = 0; yi < GRID; yi++) {
				for (int xi = 0; xi < GRID; xi++) {
					if (array[zi,yi,xi]==1) {
						// The layout starts 7.2 past the left edge of screen currentXPosition; the
						// cross axes are centered with -7.2.
						float z = zi * gridSize + 7.2f + currentXPosition * CAMERA_SIZE * 2;
						float x = xi * gridSize - 7.2f;
						float y = yi * gridSize - 7.2f;
						//TOP
						if (matrixTop[zi + gx,xi] == 0) {
							matrixTop[zi + gx,xi] = array[zi,yi,xi];
							obstacleTransform[0,currentTopObstacle++].position = new Vector3(z, y, x);
							// The pool is reused round-robin, so a new placement can take over the
							// oldest obstacle.
							if (currentTopObstacle >= MAX_OBSTACLES) {
								Debug.Log("top reached: " + currentTopObstacle);
								currentTopObstacle = 0;
							}
						}
					
						//SIDE
						if (matrixSide[zi + gx, yi] == 0) {
							matrixSide[zi + gx, yi] = array[zi,yi,xi];
							obstacleTransform[1,currentSideObstacle++].position = new Vector3(z, y, x) + Vector3.forward * (game.WORLDS_OFFSET + CAMERA_SIZE*0.5f) ;
							if (currentSideObstacle >= MAX_OBSTACLES) {
								currentSideObstacle = 0;
							}
						}
					}
				}
			}
		}
		
		//GOODIES
		int gshape = Random.Range(0, goodieShapeTypes);

		// Goodies are placed after the obstacles, so any goodie cell that already holds an
		// obstacle is skipped.
		bool useTop = Random.value > 0.5;
		int ux = Random.Range(0, 6);
		int uy = Random.Range(3, 7);
		int uz = Random.Range(3, 7);
		for (int i = 0; i < 4; i++) {
			int xi = ux + (int)goodieShapes[gshape,i].x;
			int yi = uy + (int)goodieShapes[gshape,i].y;
			// The shape's y offset feeds both yi and zi, so a shape is drawn along a diagonal of
			// the cross axes. Ranges keep indices within 0 to 9.
			int zi = uz + (int)goodieShapes[gshape,i].y;
			if (useTop) {
				///TOP /// TOP
				if (matrixTop[xi + gx, zi] == 0) {
					float z = xi * gridSize + 7.2f + currentXPosition * CAMERA_SIZE * 2;
					float x = yi * gridSize - 7.2f;
					float y = zi * gridSize - 7.2f;
					goodieOrigin[0, currentGoodie] = new Vector3(z, x, y);
					goodieTransform[0, currentGoodie].position = goodieOrigin[0, currentGoodie];
					matrixTop[xi + gx, zi] = 2;
				}
			} else {
				///SIDE ///SIDE
				if (matrixSide[xi + gx, yi] == 0) {
					float x = xi * gridSize + 7.2f + currentXPosition * CAMERA_SIZE * 2;
					float z = yi * gridSize - 7.2f;
					float y = zi * gridSize - 7.2f;
					goodieOrigin[1, currentGoodie] = new Vector3(x, z, y) + Vector3.forward * (game.WORLDS_OFFSET + CAMERA_SIZE*0.5f);
					goodieTransform[1, currentGoodie].position = goodieOrigin[1, currentGoodie];
					matrixSide[xi + gx, yi] = 2;
				}
			}
			// The slot advances even when a cell was skipped, so each layout uses four of the
			// sixteen slots.
			currentGoodie++;
			if (currentGoodie >= MAX_GOODIES)
					currentGoodie = 0;
		}
	}

	public void GameOver () {
		bossActive = false;
		enemy.RemoveEnemy();
		removeAllGoodies();
		removeAllObstacles();
	}
	
	public void TakeGoodie (string goodieName) {
		int v = 0;
		// int.TryParse yields 0 on failure, so a name that does not parse resets slot [0, 0].
		int.TryParse(goodieName.Substring(0,1), out v);
		
		int g = 0;
		int.TryParse(goodieName.Substring(1, goodieName.Length-1), out g);
		
		// This only moves the origin; Update moves the transform there on its next frame.
		goodieOrigin[v, g] = new Vector3(-200, 50, 0);
	}
	
	public void WinEnemy () {
		KillEnemy();
		sound.PlayBossMusic(false, false);
		player.ResetScore();
		// Level 11 is the final boss. Setting bossActive keeps Update from spawning while the
		// credits wait on a four-second Invoke.
		if (level != 11) {
			game.LevelUp();
		} else { //END GAME
			Invoke("ShowCredits", 4);
			sound.PlayEndBossKill();
			bossActive = true;
		}
	}
	
	void ShowCredits () {
		sound.PlayCreditMusic();
		player.ShowEndCredits();
	}
	
	public void ActivateBoss () {
		Debug.Log("Activate Boss");
		
		//Find worldtype
		int worldType = player.itemsTopView < 10 ? worldManager.GetSideWorldType() : worldManager.GetTopWorldType();
		if (level < 11) {
			enemy.Launch(level, false);
			worldManager.SetDarkBackground(true);
			playerGUI.ShowEnemyBar(1, 1, false);
			sound.PlayBossMusic(true, false);
		} else {
			enemy.Launch(level, true);
			playerGUI.ShowEnemyBar(1, 1, true);
			sound.PlayBossMusic(true, true);
		}
		player.SetAutofire(true);
		// bossActive halts spawning; obstacles already placed stay where they are.
		bossActive = true;
		removeAllGoodies();
	}
	
	public void UpdateEnemyEnergy (float energyTop, float energySide, bool isEndBoss) {
		playerGUI.ShowEnemyBar(energyTop, energySide, isEndBoss);
	}
	
	void removeAllObstacles () {
		for (int i = 0; i < 30; i++) {
			for (int j = 0; j < GRID; j++) {
				matrixTop[i,j] = 0;
				matrixSide[i,j] = 0;
			}
		}
		
		Vector3 p = new Vector3(-2000, -2000, -2000);
		for (int i = 0; i < game.MAX_OBSTACLES; i++) {
			obstacleTransform[0,i].position = p;
			obstacleTransform[1,i].position = p;
		}
		
		// With playing false, Update places nothing until InitGame sets it again.
		playing = false;
	}
	
	void removeAllGoodies () {
		for (int i = 0; i < MAX_GOODIES; i++) {
			goodieOrigin[0, i] = new Vector3(-200, 50, 0);
			goodieTransform[0, i].position = goodieOrigin[0, i];
			goodieOrigin[1, i] = new Vector3(-200, 50, 0);
			goodieTransform[1, i].position = goodieOrigin[1, i];
		}
	}

	public void EndTutorial () {
		if (tutorialActive) {
			// Adding 2 delays the next layout until the view has crossed two more screen
			// boundaries. For example, x = 50 with CAMERA_SIZE 8 gives 5, and the next layout is
			// placed once x > 80.
			currentXPosition = (int)(topviewTransform.position.x / CAMERA_SIZE / 2) + 2;
			tutorialActive = false;
		}
	}
	
	public void KillEnemy () {
		// Uses the current screen index without a margin, so the next Update usually places a new
		// layout immediately. For example, x = 50 gives 3, and because 50 > 48, a layout goes to
		// screen 4.
		currentXPosition = (int)(topviewTransform.position.x / CAMERA_SIZE / 2);
		bossActive = false;
		player.SetAutofire(false);
		sound.PlayBossMusic(false, false);
		worldManager.SetDarkBackground(false);
	}

}
