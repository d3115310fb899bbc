/*
 * Builds both scenes in code for the Host frame loop. Register maps each scene name to a builder
 * method, and Host.Begin or a later scene load calls that method. BuildMain first names the layer
 * pairs that never touch. It then creates each object with Make, gives it a layer, box and
 * renderer through Solid or Body, and wires the scripts' fields to each other. Art fills any asset
 * field that is still null with a named blank, so where each Art call sits among the hand-set
 * fields matters. Objects passed to Host.Prefab leave the running scene and serve only as
 * templates.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The host's part: builds the scenes "Loading Scene" and "Main" in code, as the engine would load
/// them, with every field that the scripts read wired and blank placeholder art.
/// </summary>
public static class Scenes {
	/// <summary>
	/// Layer numbers given to the colliders below; obstacles keep layer 0.
	/// </summary>
	const int ITEMS = 8, SHOTS = 9, PLAYER = 10, ENEMY = 11, ENEMY_SHOTS = 14;

	public static void Register() {
		Host.Register("Loading Scene", BuildLoading);
		Host.Register("Main", BuildMain);
	}

	static void BuildLoading() {
		Art(Make("loading", null, 0, 0, 0).AddComponent<Loading>());
	}

	static void BuildMain() {
		// Host.Contacts passes over any pair of boxes whose layers are named together here, so a
		// box on SHOTS never touches one on PLAYER or another on SHOTS.
		Physics.IgnoreLayerCollision(SHOTS, PLAYER);
		Physics.IgnoreLayerCollision(ENEMY_SHOTS, ENEMY);
		Physics.IgnoreLayerCollision(SHOTS, SHOTS);
		Physics.IgnoreLayerCollision(SHOTS, ENEMY_SHOTS);
		Physics.IgnoreLayerCollision(ENEMY_SHOTS, ENEMY_SHOTS);

		// the craft before the game object, and the game object before the sound object
		GameObject top = Make("player", null, 0, 0, 0);
		// The side copy sits at z 100, so its box, 40 long along z, spans z 80 to 120, well apart
		// from the top copy's z -0.5 to 0.5.
		GameObject side = Make("playerChild", null, 0, 0, 100);
		// Body adds a Rigidbody, which Host.Contacts moves by its velocity each frame, and puts
		// the box on PLAYER. The top box is 40 along y, so Host's overlap test lets it reach 20
		// either side of its centre in y.
		Player player = Body(top, 1, 40, 1).AddComponent<Player>();
		PlayerChild playerChild = Body(side, 1, 1, 40).AddComponent<PlayerChild>();
		Game game = Make("game", null, 0, 0, 0).AddComponent<Game>();
		GameObject soundObject = Make("sound", null, 0, 0, 0);
		for (int i = 0; i < 5; i++) soundObject.AddComponent<AudioSource>(); // effects, music, alert, eyes, boss
		Sound sound = soundObject.AddComponent<Sound>();

		// the rig carries the top camera at world z 0 and the side camera at world y 0
		GameObject rig = Make("cameras", null, 0, 10, 0);
		CameraMan cameraMan = rig.AddComponent<CameraMan>();
		GameObject topdown = Make("topdown", rig.transform, 0, 0, 0);
		// The rig's y 10 plus this local y -10 puts the side camera at world (0, 0, 90), while the
		// top camera stays at world (0, 10, 0).
		GameObject sideview = Make("sideview", rig.transform, 0, -10, 90);
		topdown.AddComponent<Camera>();
		sideview.AddComponent<Camera>();
		// AcidEffect sits on a camera's object, so Host sends it OnRenderImage each frame while
		// both it and the camera are enabled.
		Art(topdown.AddComponent<AcidEffect>());

		// Art runs here, before the lines below read world.playerTop, world.tilesTop,
		// world.enemyTop and the rest; if it ran later, those reads would copy null.
		WorldManager world = Art(Make("world", null, 0, 0, 0).AddComponent<WorldManager>());
		ObstacleManager obstacles = Make("obstacles", null, 0, 0, 0).AddComponent<ObstacleManager>();
		PlayerGUI gui = Make("gui", null, 0, 0, 0).AddComponent<PlayerGUI>();
		plusNumberManager plusNumbers = Make("plusNumbers", null, 0, 0, 0).AddComponent<plusNumberManager>();
		GameObject enemyObject = Make("enemy", null, -50, 0, 0);
		GameObject enemyChild = Make("enemyChild", enemyObject.transform, 0, 0, 0);
		Enemy enemy = Solid(enemyObject, ENEMY, false, 1.6f, 40, 1.6f).AddComponent<Enemy>();
		// EnemyChild gives the side box a behaviour of its own. Host.Contacts only checks a pair
		// when at least one of the two objects carries a MonoBehaviour.
		Solid(enemyChild, ENEMY, false, 1.6f, 1.6f, 40).AddComponent<EnemyChild>().enemyParent = enemy;

		world.cameraTransform = rig.transform;
		world.particleColors = Palette(13);
		world.particleSpeed = new Vector2[13];
		// Speeds grow by 0.5 per index: index 0 gives (1, 2) and index 12 gives (7, 8).
		for (int i = 0; i < 13; i++) world.particleSpeed[i] = new Vector2(1 + i * 0.5f, 2 + i * 0.5f);
		world.topParticleSystem = Make("topParticles", null, 0, 0, 0).AddComponent<ParticleSystem>();
		world.sideParticleSystem = Make("sideParticles", null, 0, 0, 100).AddComponent<ParticleSystem>();

		// the bullet prefab: its top copy reaches along world y, its side copy along world z
		GameObject bullet = Make("bullet", null, 0, 0, 0);
		GameObject bulletSide = Make("bulletB", bullet.transform, 0, 0, 0);
		// A turn of -90 about x sends local z to world +y, so the 40-long box runs along y.
		bullet.transform.eulerAngles = new Vector3(-90, 0, 0);
		// Set after the parent's turn, so the child's world angles end at zero and its box runs
		// along world z.
		bulletSide.transform.eulerAngles = Vector3.zero;
		// Both copies are triggers, so Host sends OnTriggerEnter only on the first frame that a
		// pair touches.
		Bullet bulletScript = Solid(bullet, SHOTS, true, 0.5f, 0.5f, 40).AddComponent<Bullet>();
		bullet.AddComponent<Rigidbody>();
		bulletScript.childBullet = bulletSide.transform;
		Solid(bulletSide, SHOTS, true, 0.5f, 0.5f, 40).AddComponent<BulletChild>().bulletParent = bulletScript;
		// Prefab takes the bullet and its child out of the running scene, so neither gets Start,
		// Update or contacts; the player and the enemy are both handed this one template.
		Host.Prefab(bullet);

		game.MAX_OBSTACLES = 100;
		game.player = player;
		game.cameraMan = cameraMan;
		game.camerasTransform = rig.transform;
		game.topdown = topdown;
		game.sideview = sideview;
		game.obstacleManager = obstacles;
		game.sound = sound;
		game.worldManager = world;
		game.playerGUI = gui;
		game.eyeColorPalette = Palette(4);
		game.skin = new GUISkin();
		// Art comes after the hand-set fields, so game.skin and the rest keep their values and
		// only asset fields still null get blanks.
		Art(game);
		game.titleScreenObject = Make("title", null, 0, 0, 0);
		EyeAnimation eyes = Art(game.titleScreenObject.AddComponent<EyeAnimation>());
		eyes.colorPalette = Palette(4);
		game.eyesTransform = Picture("eyes", null).transform;
		game.paneuropaTransform = Picture("logo", null).transform;
		game.paneuropaBackgroundTransform = Picture("logoBackground", null).transform;
		game.startScreenParticleTransform = Make("startParticles", null, 0, 0, 0).AddComponent<ParticleSystem>().transform;
		GameObject levels = Make("levels", null, 0, 0, 8);
		game.levelContainerTransform = levels.transform;
		game.levelBox = new GameObject[12];
		for (int i = 0; i < 12; i++) game.levelBox[i] = Picture("level" + (i + 1), levels.transform).gameObject;
		// Deactivated only after its twelve children exist; each child keeps its own active flag,
		// but its activeInHierarchy is false while the container is off.
		levels.SetActive(false);
		game.optionsContainer = Make("options", null, 0, 0, 0);
		game.optionsTextMusic = Text("optionsTextMusic", game.optionsContainer.transform, "", true);
		game.optionsTextSFX = Text("optionsTextSFX", game.optionsContainer.transform, "", true);
		game.optionsTextDifficulty = Text("optionsTextDifficulty", game.optionsContainer.transform, "", true);
		game.optionsTextHelp = Text("optionsTextHelp", game.optionsContainer.transform, "", true);
		game.optionsTextLevel = Text("optionsTextLevel", game.optionsContainer.transform, "", true);
		game.optionsContainer.SetActive(false);

		player.gameGO = game.gameObject;
		player.playerChild = side;
		player.topviewObject = topdown;
		player.sideviewObject = sideview;
		player.bulletPrefab = bullet;
		player.playerGUI = gui;
		player.sound = sound;
		player.worldManager = world;
		player.obstacleManager = obstacles;
		player.plusNumberManager = plusNumbers;
		player.obstacleColor = Palette(13);
		player.goodieColor = Palette(13);
		player.topPlayerMaterial = world.playerTop;
		player.sidePlayerMaterial = world.playerSide;
		// Picture reuses the Renderer that Solid already put on top and side, rather than adding a
		// second one.
		player.playerTopRenderer = Picture(top, world.playerTop);
		player.playerSideRenderer = Picture(side, world.playerSide);
		player.topviewFrameRederer = Picture("topviewFrame", topdown.transform);
		player.sideviewFrameRenderer = Picture("sideviewFrame", sideview.transform);
		player.puffParticleSystem = Make("puff", null, 0, 0, 0).AddComponent<ParticleSystem>();
		player.puffTransform = player.puffParticleSystem.transform;
		player.normalParticleSystem = Make("particles", null, 0, 0, 0).AddComponent<ParticleSystem>();
		Art(player);

		// Art skips arrays, so both clip lists are filled by hand before it runs.
		sound.sfxCollect = new[] { new AudioClip { name = "sfxCollect0" }, new AudioClip { name = "sfxCollect1" } };
		sound.music = new[] { new AudioClip { name = "music0" }, new AudioClip { name = "music1" } };
		Art(sound);

		cameraMan.game = game;
		cameraMan.playerTransform = top.transform;

		// obstacle and item prefabs: the top copies are turned (90, 90, 0), so local z is world y
		GameObject obstacle = Make("obstacle", null, 0, 0, 0);
		// The template has no script, and Host.Contacts checks a pair only when at least one
		// object has a MonoBehaviour, so two such plain boxes never report a touch.
		Solid(obstacle, 0, false, 1, 1, 50);
		GameObject goodie = Make("goodie", null, 0, 0, 0);
		// The goodie is a trigger on ITEMS, so a touch reports OnTriggerEnter once. The obstacle
		// is on layer 0 and is not a trigger, so it reports OnCollisionEnter and then
		// OnCollisionStay on each further frame of contact.
		Solid(goodie, ITEMS, true, 1, 1, 50);
		obstacles.obstaclePrefab = Host.Prefab(obstacle);
		obstacles.goodiePrefab = Host.Prefab(goodie);
		obstacles.player = player;
		obstacles.worldManager = world;
		obstacles.materialTop = world.tilesTop;
		obstacles.materialSide = world.tilesSide;
		obstacles.goodieTop = world.goodieTop;
		obstacles.goodieSide = world.goodieSide;
		obstacles.gameGO = game.gameObject;
		obstacles.sound = sound;
		obstacles.topviewTransform = topdown.transform;
		obstacles.sideviewTransform = sideview.transform;
		obstacles.playerGUI = gui;
		obstacles.enemy = enemy;

		enemy.topCameraTransform = topdown.transform;
		enemy.topViewMaterial = world.enemyTop;
		enemy.sideViewMaterial = world.enemySide;
		enemy.childEnemy = enemyChild.transform;
		enemy.obstacleManager = obstacles;
		enemy.puffParticles = player.puffParticleSystem;
		enemy.normalParticleSystem = player.normalParticleSystem;
		enemy.topPlayerTransform = top.transform;
		enemy.sidePlayerTransform = side.transform;
		enemy.sound = sound;
		enemy.enemyBulletPrefab = bullet;
		// Solid gives the boss box a Renderer, and Picture returns it with its material left
		// unset.
		enemy.endBossTopRenderer = Picture(Solid(Make("endBossTop", enemyObject.transform, 0, 0, 0), ENEMY, false, 1.6f, 40, 1.6f), null);
		enemy.endBossSideRenderer = Picture(Solid(Make("endBossSide", enemyChild.transform, 0, 0, 0), ENEMY, false, 1.6f, 1.6f, 40), null);

		gui.game = game;
		gui.player = player;
		// A bar's width is its x scale, which Program.Show prints, so this one shows as
		// "GUITexture itemBarBackground: 0.12".
		gui.itemBarBackground = Bar("itemBarBackground", 0.12f);
		gui.itemBarLeft = Bar("itemBarLeft", 0);
		gui.itemBarRight = Bar("itemBarRight", 0);
		gui.enemyBarLeft = Bar("enemyBarLeft", 0);
		gui.enemyBarRight = Bar("enemyBarRight", 0);
		gui.score = Text("score", null, "", true);
		gui.pauseText = Text("pauseText", null, "PAUSE", false);
		gui.gameOverObject = Make("gameOver", null, 0, 0, 0);
		gui.totalScoreText = Text("totalScoreText", gui.gameOverObject.transform, "", true);
		gui.highscoreText = Text("highscoreText", gui.gameOverObject.transform, "", true);
		gui.pressXToContinue = Text("pressXToContinue", null, "PRESS [X] TO CONTINUE", false);
		gui.tutorialText = Text("tutorialText", null, "", false);

		GameObject plusNumber = Make("plusNumber", null, 0, 0, 0);
		plusNumber.AddComponent<TextMesh>();
		plusNumbers.plusNumberPrefab = Host.Prefab(plusNumber);
	}

	/// <summary>
	/// The parent is set before localPosition, so x, y and z are relative to the parent, or world
	/// coordinates when parent is null.
	/// </summary>
	static GameObject Make(string name, Transform parent, float x, float y, float z) {
		var g = new GameObject(name);
		g.transform.parent = parent;
		g.transform.localPosition = new Vector3(x, y, z);
		return g;
	}

	/// <summary>Fills every empty art field (materials, textures, shaders, fonts, sounds) with a
	/// blank placeholder named after the field.</summary>
	static T Art<T>(T component) where T : Component {
		// typeof(T) is the compile-time type, so a field declared only on a subclass of T is not
		// visited. Object here means UnityEngine.Object, since no using names System.
		foreach (FieldInfo f in typeof(T).GetFields()) {
			// Only null asset fields are filled; arrays, GameObject fields and Component fields
			// stay as they are.
			if (f.GetValue(component) == null && !f.FieldType.IsArray && f.FieldType != typeof(GameObject)
				&& typeof(Object).IsAssignableFrom(f.FieldType) && !typeof(Component).IsAssignableFrom(f.FieldType)) {
				// Activator needs a public parameterless constructor on the field's type and
				// throws otherwise.
				var art = (Object)System.Activator.CreateInstance(f.FieldType);
				art.name = f.Name;
				f.SetValue(component, art);
			}
		}
		return component;
	}

	static GameObject Body(GameObject g, float x, float y, float z) {
		g.AddComponent<Rigidbody>();
		return Solid(g, PLAYER, false, x, y, z);
	}

	static GameObject Solid(GameObject g, int layer, bool trigger, float x, float y, float z) {
		g.layer = layer;
		BoxCollider box = g.AddComponent<BoxCollider>();
		box.size = new Vector3(x, y, z);
		box.isTrigger = trigger;
		// Every solid gets a Renderer here, so the Picture overloads can reuse it.
		g.AddComponent<Renderer>();
		return g;
	}

	static Renderer Picture(string name, Transform parent) {
		return Picture(Make(name, parent, 0, 0, 0), null);
	}

	static Renderer Picture(GameObject g, Material material) {
		Renderer r = g.renderer ?? g.AddComponent<Renderer>();
		// A null material leaves the Renderer's own, which the stub creates blank on first read.
		if (material != null) r.material = material;
		return r;
	}

	static GUIText Text(string name, Transform parent, string text, bool enabled) {
		// GUIText places itself by screen fractions, so (0.5, 0.5) is mid-screen.
		GUIText t = Make(name, parent, 0.5f, 0.5f, 0).AddComponent<GUIText>();
		t.text = text;
		t.enabled = enabled;
		return t;
	}

	static GUITexture Bar(string name, float width) {
		// Bars sit near the top at y 0.95; the height is the fixed y scale 0.02 and the width is
		// the given x scale.
		GUITexture t = Make(name, null, 0.5f, 0.95f, 0).AddComponent<GUITexture>();
		t.transform.localScale = new Vector3(width, 0.02f, 1);
		return t;
	}

	static Color[] Palette(int count) {
		var colors = new List<Color>();
		// For index i of count, red is (i % 3) * 0.5, green is 1 - i / count and blue is i /
		// count; with count 4, i 1 gives (0.5, 0.75, 0.25) with alpha 1.
		for (int i = 0; i < count; i++) colors.Add(new Color((i % 3) * 0.5f, 1 - i / (float)count, i / (float)count));
		return colors.ToArray();
	}
}
